/*
 * Login form state made of validatable fields: company domain, user name and takeover PIN. The
 * constructor seeds the values and attaches rules, and Validate runs them.
 */
using Qualavo.Mobile.Shared.Validators;
using Qualavo.Mobile.Shared.Validators.Rules;

namespace Qualavo.Mobile.Shared.Models;

public class LoginInfo
{
    public LoginInfo(string companyDomain = null, string userName = null)
    {
        CompanyDomain.Value = companyDomain;
        UserName.Value = userName;

        UserName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Please enter your PIN" });
        TakeoverPin.Validations.Add(new ItemEnabledAndNotEmptyValidationRule<string> { ValidationMessage = "Please enter a takeover PIN, or click 'Clear' to start over" });
    }

    public ValidatableObject<string> CompanyDomain { get; set; } = new ValidatableObject<string>();
    public ValidatableObject<string> UserName { get; set; } = new ValidatableObject<string>();
    public ValidatableBoolPair<string> TakeoverPin { get; set; } = new ValidatableBoolPair<string>();

    public bool Validate()
    {
        // The && chain short-circuits, so once one field fails, the later fields are not validated
        // in that call.
        return CompanyDomain.Validate() && UserName.Validate() && TakeoverPin.Validate();
    }
}
