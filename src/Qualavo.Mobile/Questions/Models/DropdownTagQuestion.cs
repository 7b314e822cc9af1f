/*
 * Single-choice question drawn by the single-choice component that also keeps the picked
 * AnswerChoice in SelectedAnswer.
 */
using PropertyChanged;
using Qualavo.Mobile.Shared.Models.Tours;
using System;

namespace Qualavo.Mobile.Questions.Models;

[AddINotifyPropertyChangedInterface]
public class DropdownTagQuestion : SingleChoiceTagQuestion
{
    public override Type QuestionComponentType => typeof(SingleChoiceTagQuestionComponent);

    public AnswerChoice SelectedAnswer { get; set; }
}
