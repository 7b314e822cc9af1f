using Microsoft.AspNetCore.Components;

namespace Qualavo.Mobile.Shared;

public partial class OfflineBanner : ComponentBase
{
    
}
