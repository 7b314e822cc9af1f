using Microsoft.AspNetCore.Components;

namespace Qualavo.Mobile;

public class _Imports : ComponentBase {
}
