/*
 * Looks up provisioning by a code that validation requires to be exactly five characters; IsMsp is
 * optional.
 */
using System.ComponentModel.DataAnnotations;

namespace Qualavo.Mobile.Api.Contract.Provisioning;

public class GetProvisioningInfoRequest
{
    [Required(ErrorMessage = "ProvisioningCode is required.")]
    [StringLength(maximumLength: 5, MinimumLength = 5, ErrorMessage = "ProvisioningCode must be 5 characters.")]
    public string ProvisioningCode { get; set; }

    public bool? IsMsp { get; set; }
}
