using System.Collections.ObjectModel;
using Qualavo.Mobile.Questions.Models;
using Qualavo.Mobile.Api.Contract.Template;
using Qualavo.Mobile.Shared.Models.Tours;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Logging.Abstractions;

// Kept out of the build: Qualavo.Mobile.Shared declares Qualavo.Mobile.Shared.Services.IDynamicQuestionService, which the callers and
// Qualavo.Mobile.Services.DynamicQuestionService use; this older shape needs DynamicQuestionFilter, which exists nowhere.
#if false
namespace Qualavo.Mobile.Shared.Services;

public interface IDynamicQuestionService
{
    ObservableCollection<ITagQuestion> GetQuestions(IEnumerable<TemplateItem> templateItems, bool? forceRequire, DynamicQuestionFilter filter = default);

    IEnumerable<ITagQuestion> GetQuestionsToValidate(DynamicQuestionFilter filter = default);

    bool ValidateQuestions(IEnumerable<ITagQuestion> questions);

    IEnumerable<string?> UpdateErrors(IEnumerable<ITagQuestion> questions);

    bool ResetQuestions(IEnumerable<ITagQuestion> questions);

    IEnumerable<string> GetRequiredSlugs(DynamicQuestionFilter filter = default);
    bool HasCheckpointScanData(IEnumerable<ITagQuestion> questions);
}
#endif
