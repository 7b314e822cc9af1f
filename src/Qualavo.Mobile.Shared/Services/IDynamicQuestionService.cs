/*
 * Builds question collections from template items or checklist question records. It can also reset
 * or validate a set of questions and report the outcome as a bool.
 */
using System.Collections.ObjectModel;
using Qualavo.Mobile.Api.Contract.Template;
using Qualavo.Mobile.Shared.Models.Tours;

namespace Qualavo.Mobile.Shared.Services;

public interface IDynamicQuestionService
{
  bool ResetQuestions(IEnumerable<ITagQuestion> questions);
  bool ValidateQuestions(IEnumerable<ITagQuestion> questions);
  ObservableCollection<ITagQuestion> GetQuestions(IEnumerable<TemplateItem> items, bool isChildren = false);
  ObservableCollection<ITagQuestion> GetChecklistQuestions(IEnumerable<TagQuestionDto> questionDtos);
}
