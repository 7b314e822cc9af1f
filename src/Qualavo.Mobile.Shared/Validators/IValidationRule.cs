/*
 * A contravariant rule: a check on T with its message.
 */
namespace Qualavo.Mobile.Shared.Validators
{
    public interface IValidationRule<in T>
    {
        string ValidationMessage { get; set; }
        bool Check(T value);
    }
}
