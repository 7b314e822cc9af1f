/*
 * Checks ValidatableObject fields and their rules as the login and visit forms use them. Validate
 * runs every rule on the current value, fills Errors with the messages of the rules that fail, in
 * the order they were added, and sets IsValid; AddError adds a message without running any rule.
 * Values are changed between calls on the same objects to show errors being refilled and cleared.
 */
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Models.Tours;
using Qualavo.Mobile.Shared.Validators;
using Qualavo.Mobile.Shared.Validators.Rules;

namespace Qualavo.Mobile.Tests.Shared;

public class ValidatorTests
{
    [Fact]
    public void Login_refuses_a_spaced_code_an_empty_pin_and_an_empty_takeover_pin_with_their_messages()
    {
        // LoginInfo sets the PIN and takeover rules; the provisioning code gets the rules Login adds
        var login = new LoginInfo("AB C-D");
        login.CompanyDomain.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Please enter a provisioning code" });
        login.CompanyDomain.Validations.Add(new DoesNotContainEmptySpaceRule<string> { ValidationMessage = "Please remove extra spaces" });
        // Setting Item1 makes the takeover PIN required.
        login.TakeoverPin.Item1 = true;

        Assert.False(login.CompanyDomain.Validate());
        Assert.Equal(["Please remove extra spaces"], login.CompanyDomain.Errors);
        Assert.False(login.UserName.Validate());
        Assert.False(login.UserName.IsValid);
        Assert.Equal(["Please enter your PIN"], login.UserName.Errors);
        Assert.False(login.TakeoverPin.Validate());
        Assert.Equal(["Please enter a takeover PIN, or click 'Clear' to start over"], login.TakeoverPin.Errors);

        login.CompanyDomain.Value = "ABC-D";
        login.UserName.Value = "1234";
        login.TakeoverPin.Item2.Value = "5678";
        // Once all three fields hold values, the whole form passes and the earlier errors are
        // cleared.
        Assert.True(login.Validate());
        Assert.Empty(login.UserName.Errors);
        Assert.True(login.UserName.IsValid);

        // With the takeover turned off, a null takeover PIN passes.
        login.TakeoverPin.Item1 = false;
        login.TakeoverPin.Item2.Value = null;
        Assert.True(login.TakeoverPin.Validate());
    }

    [Fact]
    public void Visit_and_question_fields_refuse_empty_or_malformed_answers_and_keep_errors_the_server_sends()
    {
        // An empty string fails both rules, so both messages appear in the order the rules were
        // added.
        var phone = new ValidatableObject<string> { Value = string.Empty };
        phone.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Please enter a callback phone number" });
        phone.Validations.Add(new PhoneNumberValidationRule<string> { ValidationMessage = "Please enter a valid callback phone number" });

        Assert.False(phone.Validate());
        Assert.Equal(["Please enter a callback phone number", "Please enter a valid callback phone number"], phone.Errors);
        // "555-12-3456" is not empty but fails the phone format, leaving only the second message.
        phone.Value = "555-12-3456";
        Assert.False(phone.Validate());
        Assert.Equal(["Please enter a valid callback phone number"], phone.Errors);
        phone.Value = "555-123-4567";
        Assert.True(phone.Validate());

        // The not-empty rule also refuses an empty list.
        var choices = new ValidatableObject<List<int>> { Value = new List<int>() };
        choices.Validations.Add(new IsNotNullOrEmptyRule<List<int>> { ValidationMessage = "Please choose at least answer" });
        Assert.False(choices.Validate());
        choices.Value = [2];
        Assert.True(choices.Validate());

        // The checkpoint rule needs at least one id; CheckpointIds starts empty and is filled in
        // place below.
        var tour = new ValidatableObject<AssociatedTourCheckpoints> { Value = new AssociatedTourCheckpoints { TourId = Guid.NewGuid() } };
        tour.Validations.Add(new AssociatedTourCheckpointsRequiredRule { ValidationMessage = "Please choose one or more checkpoints" });
        Assert.False(tour.Validate());
        Assert.Equal(["Please choose one or more checkpoints"], tour.Errors);
        tour.Value.CheckpointIds.Add(Guid.NewGuid());
        Assert.True(tour.Validate());

        // After a passing Validate the errors were empty, so the added message is now the only one
        // and IsValid turns false without any rule running.
        tour.AddError("Category is required");
        Assert.False(tour.IsValid);
        Assert.Equal(["Category is required"], tour.Errors);
    }
}
