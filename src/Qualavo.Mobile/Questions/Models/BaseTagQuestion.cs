/*
 * Shared model for tag questions. It holds a validatable answer, child questions, a visibility
 * flag, and task comment and file state, and raises PropertyChanged as these change. The
 * constructor's answer handler stamps AnsweredDateTime and passes each non-null answer to every
 * child's OnChangeParentAnswer, which sets the child's IsVisible by matching it against the
 * child's RequiredParentAnswer. Validate joins this question's own check, which is skipped when
 * the question is hidden or not required, with every child's result. Derived types supply the
 * component type, the validation rules and the reset behaviour, and may reshape AnswerValue.
 */
using Qualavo.Mobile.Shared.Models.Tours;
using Qualavo.Mobile.Shared.Validators;
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Qualavo.Mobile.Questions.Models;

[AddINotifyPropertyChangedInterface]
public abstract class BaseTagQuestion<T> : ITagQuestion<T>, INotifyPropertyChanged
{
    public abstract Type QuestionComponentType { get; }

    private ObservableCollection<ITagQuestion> _childQuestions = new();
    public ObservableCollection<ITagQuestion> ChildQuestions
    {
        get => _childQuestions;
        set
        {
            if (Equals(_childQuestions, value))
            {
                return;
            }

            _childQuestions = value;
            OnPropertyChanged(nameof(ChildQuestions));
        }
    }

    public int Id { get; set; }

    public string QuestionText { get; set; }

    public bool IsRequired { get; set; }

    /// <summary>
    /// Under PropertyChanged.Fody's naming convention this runs when IsRequired changes. It adds
    /// each rule to the answer's validations when the question becomes required and removes it when
    /// it stops being required, matching rules with Contains.
    /// </summary>
    private void OnIsRequiredChanged()
    {
        foreach (var rule in ValidationRules)
        {
            if (IsRequired && !Answer.Validations.Contains(rule))
            {
                Answer.Validations.Add(rule);
            }
            else if (!IsRequired && Answer.Validations.Contains(rule))
            {
                Answer.Validations.Remove(rule);
            }
        }
    }

    /// <summary>
    /// No rules by default, so a derived type that doesn't override this never validates its answer
    /// even when required.
    /// </summary>
    protected virtual IEnumerable<IValidationRule<T>> ValidationRules { get; } = Array.Empty<IValidationRule<T>>();

    // Required if IsRequired
    public ValidatableObject<T> Answer { get; set; } = new ValidatableObject<T>();

    // Required if this is a child question where visibility depends on parent's answer
    public object RequiredParentAnswer { get; set; }

    /// <summary>
    /// Under the same convention this runs when RequiredParentAnswer is set, so a child with a
    /// required parent answer starts hidden until OnChangeParentAnswer finds a match.
    /// </summary>
    public void OnRequiredParentAnswerChanged()
    {
        IsVisible = RequiredParentAnswer == null;
    }

    public bool IsVisible { get; set; } = true;

    // Used to reference the question e.g. for reports
    public string Key { get; set; }

    public virtual object AnswerValue => Answer.Value;

    public bool Validate()
    {
        // The single & makes the children validate, and record their errors, even when this
        // question's own check fails; null or empty ChildQuestions count as valid.
        return (!IsVisible || !IsRequired || Answer.Validate()) & (ChildQuestions?.Any() != true || ChildQuestions.All(q => q.Validate()));
    }

    public void OnChangeParentAnswer(object parentAnswer)
    {
        // A null on either side leaves IsVisible as it was.
        if (RequiredParentAnswer != null && parentAnswer != null)
        {
            var requiredAnswerType = RequiredParentAnswer.GetType();

            // Every required item must be in the parent's list, and extra items are allowed.
            // Required [A, B] with parent [A, B, C] is visible, and with parent [A] it is hidden.
            // An empty required list is always visible.
            if (RequiredParentAnswer is System.Collections.IList requiredAnswerList && parentAnswer is System.Collections.IList parentAnswerList)
            {
                // Question should only be visible if the parent has all the required answers/values selected
                var collectionVisibility = true;
                foreach (var requiredAnswer in requiredAnswerList)
                {
                    collectionVisibility = collectionVisibility && parentAnswerList.Contains(requiredAnswer);
                }
                IsVisible = collectionVisibility;
            }
            else if (requiredAnswerType == parentAnswer.GetType())
            {
                if (requiredAnswerType == typeof(string))
                {
                    // Case insensitive comparison for strings
                    IsVisible = string.Equals(RequiredParentAnswer as string, parentAnswer as string, StringComparison.InvariantCultureIgnoreCase);
                }
                else
                {
                    // Object Equals, so boxed values such as true and true compare equal.
                    IsVisible = Equals(RequiredParentAnswer, parentAnswer);
                }
            }
        }
    }

    public void AddError(string errorMessage)
    {
        Answer.AddError(errorMessage);
    }

    public abstract void ResetAnswer();

    private EventHandler _answerChangedHandler;
    public EventHandler AnswerChangedHandler
    {
        get => _answerChangedHandler;
        set
        {
            if (Equals(_answerChangedHandler, value))
            {
                return;
            }

            // The old handler is unsubscribed first so that replacing it never leaves both
            // attached. The constructor's own handler is separate and stays subscribed.
            Answer.AnswerChanged -= _answerChangedHandler;
            _answerChangedHandler = value;
            OnPropertyChanged(nameof(AnswerChangedHandler));

            // Set the event handler for the Answer
            Answer.AnswerChanged += _answerChangedHandler;
        }
    }

    private DateTime? _answeredDateTime;
    public DateTime? AnsweredDateTime
    {
        get => _answeredDateTime;
        set
        {
            if (Equals(_answeredDateTime, value))
            {
                return;
            }

            _answeredDateTime = value;
            OnPropertyChanged(nameof(AnsweredDateTime));
        }
    }

    private object _defaultValue;

    /// <summary>
    /// If present this will be added as an answer when this question is displayed.
    /// This is expected to be used for settable times/dates where the question sets the time/date to the current time when initialised.
    /// </summary>
    public object DefaultValue
    {
        get => _defaultValue;
        set
        {
            if (Equals(_defaultValue, value))
            {
                return;
            }

            // Requires value to be of type T, because the cast throws otherwise.
            _defaultValue = value;
            OnPropertyChanged(nameof(DefaultValue));

            // Update default values as the answer
            Answer.Value = (T)value;
        }
    }

    /// <summary>
    /// Most question types don't have an input type, so don't display it.
    /// </summary>
    private string _inputType;
    public string InputType
    {
        get => _inputType;
        set
        {
            // Ordinal, case-sensitive comparison.
            if (string.Equals(_inputType, value))
            {
                return;
            }

            _inputType = value;
            OnPropertyChanged(nameof(InputType));
        }
    }

    private string _tagComment;
    public string TaskComments
    {
        get => _tagComment;
        set
        {
            // TaskCommentChanged fires only on a real change, but PropertyChanged fires on every
            // set.
            if (_tagComment != value)
            {
                _tagComment = value;
                TaskCommentChanged?.Invoke(this, new EventArgs());
            }
            OnPropertyChanged(nameof(TaskComments));
        }
    }

    private EventHandler _tagCommentChanged;
    public EventHandler TaskCommentChanged
    {
        get => _tagCommentChanged;
        set
        {
            if (Equals(_tagCommentChanged, value))
            {
                return;
            }

            _tagCommentChanged = value;
            OnPropertyChanged(nameof(TaskCommentChanged));
        }
    }

    /// <summary>
    /// The field names its tuple elements and the property doesn't, but both are the same tuple
    /// type.
    /// </summary>
    private List<(string FileName, byte[] ImageBytes)> _taskFiles;
    public List<(string, byte[])> TaskFiles
    {
        get => _taskFiles;
        set
        {
            if (Equals(_taskFiles, value))
            {
                return;
            }

            _taskFiles = value;
            OnPropertyChanged(nameof(TaskFiles));
        }
    }

    private EventHandler _taskFilesChanged;
    public EventHandler TaskFilesChanged
    {
        get => _taskFilesChanged;
        set
        {
            if (Equals(_taskFilesChanged, value))
            {
                return;
            }

            _taskFilesChanged = value;
            OnPropertyChanged(nameof(TaskFilesChanged));
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public BaseTagQuestion()
    {
        Answer.AnswerChanged += (sender, e) =>
        {
            // Set to now for any non-null answer except a blank string. For example, "" or "  "
            // gives null, while "x" or false gives now.
            AnsweredDateTime = Answer.Value is not null && (Answer.Value as string is null || !string.IsNullOrWhiteSpace(Answer.Value as string)) ? DateTime.Now : null;
            // On answer changed, handle child questions with visibility dependent on this question's answer
            if (ChildQuestions != null)
            {
                foreach (var q in ChildQuestions)
                {
                    // A null answer is not passed on, so clearing the parent leaves each child's
                    // visibility as it was.
                    if (Answer.Value != null)
                    {
                        q.OnChangeParentAnswer(Answer.Value);
                    }
                }
            }
        };
    }
}
