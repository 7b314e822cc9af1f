/*
 * Models a tag question answered with a nullable decimal, where validation requires a value and a
 * reset clears it back to null.
 */
using Qualavo.Mobile.Shared.Validators;
using Qualavo.Mobile.Shared.Validators.Rules;

namespace Qualavo.Mobile.Questions.Models;

public class NumericTagQuestion : BaseTagQuestion<decimal?>
{
    protected override IEnumerable<IValidationRule<decimal?>> ValidationRules => new IValidationRule<decimal?>[]
    {
        new IsNotNullOrEmptyRule<decimal?>
        {
            ValidationMessage = "Please choose a value"
        }
    };

    public override Type QuestionComponentType => typeof(NumericTagQuestionComponent);

    public override void ResetAnswer() => Answer.Value = default(decimal?);
}
