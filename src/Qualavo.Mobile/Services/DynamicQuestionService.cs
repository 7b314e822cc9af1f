/*
 * Turns template items into tag question objects and resets or validates them. Each item's input
 * type string picks a constructor from a lookup table. Items without requirements become top-level
 * questions, and items whose requirements name another item's key become that item's child
 * questions. Checklist tasks are first turned into pairs of template items, a checkbox plus a
 * skip-reason text area, and sent through the same path. Task comments and file names are then
 * attached to each top-level question.
 */
using Qualavo.GuardTours.Contract.GetAvailableToursBySchedule;
using Qualavo.Mobile.Api.Contract.Template;
using Qualavo.Mobile.Questions.Models;
using Qualavo.Mobile.Shared.Models.Tours;
using Qualavo.Mobile.Shared.Services;
using System.Collections.ObjectModel;

namespace Qualavo.Mobile.Services;

public class DynamicQuestionService : IDynamicQuestionService
{
    private const string StringType = "string";
    private const string PhoneType = "phone";
    private const string IncidentType = "incidentType";
    private const string TextAreaType = "textarea";
    private const string TextAreaPlaceholderType = "textarea-placeholder";
    private const string DateTimeType = "datetime";
    private const string MoneyType = "money";
    private const string BooleanType = "boolean";
    private const string CheckBoxType = "checkBox";
    private const string AssociatedTourType = "associatedTour";

    /// <summary>
    /// An input type with no entry makes GetQuestion return null, and the item is dropped. Each
    /// lambda builds a new instance per call, so the date-time question's default is the moment it
    /// is built.
    /// </summary>
    private readonly Dictionary<string, Func<ITagQuestion?>> _questionFactory = new()
    {
        { StringType, () => new TextTagQuestion() },
        { PhoneType, () => new PhoneNumberTagQuestion() },
        { IncidentType, () => new IncidentTypeTagQuestion() },
        { TextAreaType, () => new TextBlockTagQuestion() },
        { TextAreaPlaceholderType, () => new TextBlockTagQuestion(shouldUsePlaceholder: true) },
        { DateTimeType, () => new DateTimeTagQuestion(DateTime.Now) },
        { MoneyType, () => new NumericTagQuestion() },
        { BooleanType, () => new BooleanTagQuestion(BooleanTagType.Switch) },
        { CheckBoxType, () => new BooleanTagQuestion(BooleanTagType.Checkbox) },
        { AssociatedTourType, () => new AssociatedTourTagQuestion() }
    };

    public bool ResetQuestions(IEnumerable<ITagQuestion> questions)
    {
        foreach (ITagQuestion question in questions)
        {
            try
            {
                question.ResetAnswer();
            }
            catch
            {
                // The first reset that throws ends the loop, and later questions are not reset.
                return false;
            }
        }

        return true;
    }

    public bool ValidateQuestions(IEnumerable<ITagQuestion> questions)
    {
        bool valid = true;
        foreach (var question in questions)
        {
            // The non-short-circuiting &= runs Validate on every question, even after one has
            // failed.
            valid &= question.Validate();
        }

        return valid;
    }

    public ObservableCollection<ITagQuestion> GetChecklistQuestions(IEnumerable<TagQuestionDto> tasks)
    {
        var items = new List<TemplateItem>();
        foreach (var task in tasks)
        {
            // The key is the task id, so the skip-reason item below can point to it and the file
            // lookup later can match it.
            var templateItem = new TemplateItem() { InputType = CheckBoxType, IsRequired = false, Label = task.Description, Key = task.Id.ToString() };
            if (string.IsNullOrWhiteSpace(task.SkipReason))
            {
                // The box starts ticked only when the task has no skip reason and a completion
                // date is set; the "True" default is parsed in ConfigureQuestion.
                if (task.CompletionDateLocal != default)
                {
                    templateItem.Default = bool.TrueString;
                }
            }
            items.Add(templateItem);
            items.Add(new TemplateItem()
            {
                InputType = TextAreaPlaceholderType,
                IsRequired = false,
                Key = $"{task.Id}_skip-reason",
                Label = "Reason for skipping this task",
                Default = task.SkipReason,
                Requirements = [new()
                {
                    // A requirement with only this key makes the skip reason a visible child of
                    // the checkbox; for example, task 7 yields checkbox "7" with child
                    // "7_skip-reason".
                    Key = task.Id.ToString()
                }]
            });
        }

        // Only the checkbox items come back at top level, because the skip-reason items carry
        // requirements.
        var collection = GetQuestions(items, false);

        foreach (var question in collection)
        {
            question.TaskComments = tasks.FirstOrDefault(t => t.Id.ToString() == question.Key)?.TaskComments;
            question.TaskFiles ??= [];
            var matchingTask = tasks.FirstOrDefault(t => t.Id.ToString() == question.Key);
            if (matchingTask != null)
            {
                var existingFiles = matchingTask.CheckpointTaskFiles
                    ?.Select(f => f.Filename)
                    .ToList() ?? [];
                var newFiles = matchingTask.TaskFiles
                    ?.Select(f => f.Name)
                    .ToList() ?? [];
                // Union drops names found in both lists. Each file is paired with an empty byte
                // array, so only the names are carried.
                var combinedFiles = existingFiles.Union(newFiles).ToList();
                question.TaskFiles = new(combinedFiles.Select(f => (f, Array.Empty<byte>())));
            }
        }

        return collection;
    }

    public ObservableCollection<ITagQuestion> GetQuestions(IEnumerable<TemplateItem> items, bool isChildren = false)
    {
        ObservableCollection<ITagQuestion> questions = [];

        // Top-level calls keep items with no requirements, and child calls keep items with at
        // least one. A null list yields an empty collection.
        var sortedQuestions = isChildren ? items?.Where(i => i.Requirements?.Any() ?? false) : items?.Where(i => i.Requirements?.Any() != true);
        
        if (sortedQuestions != null)
        {
            foreach (var item in sortedQuestions)
            {
                // Children are the items with a requirement whose key matches this item's key.
                var childItems = items?.Where(i => i.Requirements?.Any(r => r.Key == item.Key) == true);
                var question = GetQuestion(item, childItems);
                if (question != null)
                {
                    questions.Add(question);
                }
            }
        }

        return questions;
    }

    private ITagQuestion? GetQuestion(TemplateItem item, IEnumerable<TemplateItem>? childQuestions = null)
    {
        if (_questionFactory.TryGetValue(item.InputType, out Func<ITagQuestion?>? questionFactory) && questionFactory != null)
        {
            return ConfigureQuestion(questionFactory, item, childQuestions);
        }
        else
        {
            return null;
        }
    }

    private ITagQuestion? ConfigureQuestion(Func<ITagQuestion?> questionFactory, TemplateItem item, IEnumerable<TemplateItem>? childQuestions = null)
    {
        var question = questionFactory();
        question.Key = item.Key;
        question.QuestionText = item.Label;
        question.IsRequired = item.IsRequired ?? false;
        // The question starts hidden when any requirement lists values. Requirements that carry
        // only a key, like the checklist skip reason, leave it visible.
        question.IsVisible = item.Requirements?.Any(r => r.Values?.Any() == true) != true;
        question.ChildQuestions = GetQuestions(childQuestions, true);
        question.InputType = item.InputType;

        if (item.InputType == StringType)
        {
            // A text question keeps the first value of its first requirement as the parent answer
            // it depends on.
            question.RequiredParentAnswer = item.Requirements?.FirstOrDefault()?.Values?.FirstOrDefault()?.Value;
        }
        else if (item.InputType == AssociatedTourType)
        {
            // Associated-tour questions are required whatever the template says.
            question.IsRequired = true;
        }

        // StartsWith also covers "textarea-placeholder". A filled-in Input wins over the template
        // default.
        if (item.InputType == StringType || item.InputType == PhoneType || item.InputType.StartsWith(TextAreaType))
        {
            question.DefaultValue = item.Input ?? item.Default;
        }
        else if (item.InputType == CheckBoxType && !string.IsNullOrWhiteSpace(item.Default))
        {
            question.DefaultValue = bool.Parse(item.Default);
        }

        return question;
    }
}
