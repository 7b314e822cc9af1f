/*
 * Defines a tour tag question. It holds its answer, its validation and its task comments and
 * files. Child questions are shown or hidden from a parent's answer.
 */
using Qualavo.Mobile.Shared.Validators;
using System.Collections.ObjectModel;

namespace Qualavo.Mobile.Shared.Models.Tours;

public interface ITagQuestion
{
  string Key { get; set; }
  int Id { get; set; }
  string QuestionText { get; set; }
  bool IsRequired { get; set; }
  Type QuestionComponentType { get; }

  bool Validate();
  /// <summary>
  /// Takes the parent's new answer so the question can compare it with RequiredParentAnswer and
  /// update IsVisible.
  /// </summary>
  void OnChangeParentAnswer(object parentAnswer);
  bool IsVisible { get; set; }
  ObservableCollection<ITagQuestion> ChildQuestions { get; set; }
  /// <summary>
  /// Holds the parent answer that makes this question apply; its type is object, so any answer type
  /// fits.
  /// </summary>
  object RequiredParentAnswer { get; set; }
  void ResetAnswer();
  void AddError(string errorMessage);
  object AnswerValue { get; }

  EventHandler? AnswerChangedHandler { get; set; }

  DateTime? AnsweredDateTime { get; set; }
  object DefaultValue { get; set; }
  string InputType { get; set; }
  public string TaskComments { get; set; }
  public EventHandler TaskCommentChanged { get; set; }
  public List<(string, byte[])> TaskFiles { get; set; }
  public EventHandler TaskFilesChanged { get; set; }
}

/// <summary>
/// A typed variant whose answer is wrapped in a ValidatableObject of the answer type.
/// </summary>
public interface ITagQuestion<T> : ITagQuestion
{
  ValidatableObject<T> Answer { get; set; }
}
