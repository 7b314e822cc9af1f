/*
 * Holds a tour route id and chosen checkpoint ids as the answer, with the selectable tours kept in
 * Tours. AnswerValue reshapes that answer into an AssociatedTourItem by finding the tour with the
 * matching route id and keeping only those of its checkpoints whose ids were chosen. When
 * IsRequired is set, the base class adds the checkpoints-required rule to the answer's
 * validations.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using Qualavo.Mobile.Api.Contract.Incident;
using Qualavo.Mobile.Shared.Models.Tours;
using Qualavo.Mobile.Shared.Validators;
using Qualavo.Mobile.Shared.Validators.Rules;

namespace Qualavo.Mobile.Questions.Models;

public class AssociatedTourTagQuestion : BaseTagQuestion<AssociatedTourCheckpoints>
{
    public AssociatedTourTagQuestion()
    {
    }

    protected override IEnumerable<IValidationRule<AssociatedTourCheckpoints>> ValidationRules => new IValidationRule<AssociatedTourCheckpoints>[]
        {
            new AssociatedTourCheckpointsRequiredRule
            {
                ValidationMessage = "Please choose one or more checkpoints"
            }
        };

    public override Type QuestionComponentType => typeof(AssociatedTourTagQuestionComponent);

    private ObservableCollection<TourChoice> _tours = new();
    public ObservableCollection<TourChoice> Tours
    {
        get => _tours;
        set
        {
            // Equals compares collection references, so assigning the same instance raises no
            // notifications.
            if (Equals(_tours, value))
            {
                return;
            }

            _tours = value;
            // AnswerValue is looked up in Tours, so replacing Tours also changes it.
            OnPropertyChanged(nameof(AnswerValue));
            OnPropertyChanged(nameof(Tours));
        }
    }

    /// <summary>
    /// Override the answer value so it returns the result in the expected type.
    /// </summary>
    public override object AnswerValue
    {
        get
        {
            // Returns null unless the answer has checkpoint ids and a tour id found in Tours. For
            // example, TourId 7 with ids [2, 5], where tour 7 has checkpoints 1, 2 and 3, yields
            // tour 7 with checkpoint 2 only, and id 5 is dropped.
            if (Answer.Value?.CheckpointIds is not null && Answer.Value?.TourId.HasValue == true && Tours.Any(t => t.TourRouteId == Answer.Value?.TourId))
            {
                var tourChoice = Tours.First(t => t.TourRouteId == Answer.Value?.TourId);
                return new AssociatedTourItem
                {
                    Name = tourChoice.Name,
                    TourRouteId = tourChoice.TourRouteId,
                    Checkpoints = tourChoice.Checkpoints
                        .Where(cp => Answer.Value.CheckpointIds.Contains(cp.CheckpointId))
                        .Select(cp => new CheckpointItem
                        {
                            CheckpointId = cp.CheckpointId,
                            CheckpointName = cp.Name
                        })
                        .ToList()
                };
            }

            return default;
        }
    }

    public override void ResetAnswer()
    {
        Answer.Value = default;
    }
}
