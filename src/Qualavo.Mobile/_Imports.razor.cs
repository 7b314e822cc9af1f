using Microsoft.AspNetCore.Components;

namespace Qualavo.Mobile;

public partial class _Imports {
}
