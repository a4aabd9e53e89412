using TELTATRO.CQRS.Core.Base;
using TELTATRO.CQRS.Core.CQRS;
using TELTATRO.CRM.Core.Domain.Journey.Commands;
using TELTATRO.CRM.Core.Domain.Journey.Events;
using TELTATRO.CRM.Core.Domain.Journey.Model.JourneyParts;

namespace TELTATRO.CRM.Core.Domain.Journey.Model;

/// <summary>
/// Event-sourced journey of one contact through a sequence. Command handlers only read current
/// state and yield events; all state changes happen in the Apply methods.
/// </summary>
public class CustomerJourney : Aggregate,
    IHandleCommand<AssignSequence>,
    IHandleCommand<AdvanceSequence>,
    IHandleCommand<PauseSequence>,
    IHandleCommand<ResumeSequence>,
    IHandleCommand<QueueFollowUp>,
    IHandleCommand<CancelSequence>,
    IHandleCommand<InsertCustomStep>,
    IHandleCommand<GoToStep>,
    IApplyEvent<SequenceAssigned>,
    IApplyEvent<SequenceStepEntered>,
    IApplyEvent<SequenceAdvanced>,
    IApplyEvent<SequencePaused>,
    IApplyEvent<SequenceResumed>,
    IApplyEvent<FollowUpQueued>,
    IApplyEvent<SequenceCompleted>,
    IApplyEvent<SequenceCancelled>,
    IApplyEvent<CustomStepInserted>
{
    public Guid OpportunityAggregateID { get; set; }
    public int SequenceTemplateID { get; set; }
    public string TemplateName { get; set; } = "";
    public Guid? ContactID { get; set; }
    /// <summary>
    /// One-based position. Zero until a SequenceStepEntered event has been applied.
    /// </summary>
    public int CurrentStep { get; set; }
    public SequenceStepStatus StepStatus { get; set; }
    public int FollowUpCount { get; set; }
    public int TotalSteps { get; set; }
    public string? CustomNotes { get; set; }
    public bool IsActive { get; set; }
    public List<SequenceStep> Steps { get; set; } = new();

    #region Command Handlers

    /// <summary>
    /// Assignment yields two events in order: SequenceAssigned sets up the journey, then
    /// SequenceStepEntered places it on StartingStep, which defaults to 1 on the command.
    /// </summary>
    public IEnumerable<DomainEvent> Handle(AssignSequence c)
    {
        yield return new SequenceAssigned
        {
            ID = Guid.NewGuid(),
            AggregateID = c.AggregateID,
            Created = DateTime.UtcNow,
            CreatedBy = c.CreatedBy,
            OpportunityAggregateID = c.OpportunityAggregateID,
            SequenceTemplateID = c.SequenceTemplateID,
            TemplateName = c.TemplateName,
            ContactID = c.ContactID,
            TotalSteps = c.TotalSteps,
            StartingStep = c.StartingStep,
            CustomNotes = c.CustomNotes,
            Steps = c.Steps
        };

        // Entering the step through its own event also resets StepStatus and FollowUpCount, just
        // as advancing and jumping do.
        yield return new SequenceStepEntered
        {
            ID = Guid.NewGuid(),
            AggregateID = c.AggregateID,
            Created = DateTime.UtcNow,
            CreatedBy = c.CreatedBy,
            StepNumber = c.StartingStep
        };
    }

    /// <summary>
    /// Completes when the current step is at or beyond TotalSteps; otherwise moves forward exactly
    /// one step. For example, with TotalSteps 3, advancing from step 3 yields SequenceCompleted,
    /// while advancing from step 2 yields a move to step 3.
    /// </summary>
    public IEnumerable<DomainEvent> Handle(AdvanceSequence c)
    {
        if (CurrentStep >= TotalSteps)
        {
            yield return new SequenceCompleted
            {
                ID = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created = DateTime.UtcNow,
                CreatedBy = c.CreatedBy
            };
            // Stops here so a completed journey never also emits an advance.
            yield break;
        }

        var nextStep = CurrentStep + 1;

        // SequenceAdvanced records the trigger and the from and to steps; the position itself
        // changes only when SequenceStepEntered is applied.
        yield return new SequenceAdvanced
        {
            ID = Guid.NewGuid(),
            AggregateID = c.AggregateID,
            Created = DateTime.UtcNow,
            CreatedBy = c.CreatedBy,
            Trigger = c.Trigger,
            FromStep = CurrentStep,
            ToStep = nextStep
        };

        yield return new SequenceStepEntered
        {
            ID = Guid.NewGuid(),
            AggregateID = c.AggregateID,
            Created = DateTime.UtcNow,
            CreatedBy = c.CreatedBy,
            StepNumber = nextStep
        };
    }

    /// <summary>
    /// Inserts a custom step after AfterStep and renumbers every step from one. For example, with
    /// steps 1, 2 and 3 and AfterStep 1, the new step becomes 2 and the old steps 2 and 3 become 3
    /// and 4.
    /// </summary>
    public IEnumerable<DomainEvent> Handle(InsertCustomStep c)
    {
        var newStep = new SequenceStep
        {
            StepNumber = c.AfterStep + 1,
            Name = c.Name,
            ActionType = c.ActionType,
            Channel = c.Channel,
            WaitFor = c.WaitFor,
            IsCustom = true
        };

        // Works on a copied list so that Steps does not change before the event is applied.
        var updatedSteps = new List<SequenceStep>(Steps);
        // AfterStep is used directly as the zero-based list index, so it must lie between 0 and
        // Steps.Count or Insert throws.
        updatedSteps.Insert(c.AfterStep, newStep);

        for (var i = 0; i < updatedSteps.Count; i++)
        {
            // Renumbering changes the existing SequenceStep objects themselves, because only the
            // list was copied and the elements are shared with Steps.
            updatedSteps[i].StepNumber = i + 1;
        }

        yield return new CustomStepInserted
        {
            ID = Guid.NewGuid(),
            AggregateID = c.AggregateID,
            Created = DateTime.UtcNow,
            CreatedBy = c.CreatedBy,
            AfterStep = c.AfterStep,
            NewStep = newStep,
            UpdatedSteps = updatedSteps,
            NewTotalSteps = updatedSteps.Count
        };
    }

    /// <summary>
    /// Jumps directly to StepNumber without any range check against TotalSteps.
    /// </summary>
    public IEnumerable<DomainEvent> Handle(GoToStep c)
    {
        yield return new SequenceStepEntered
        {
            ID = Guid.NewGuid(),
            AggregateID = c.AggregateID,
            Created = DateTime.UtcNow,
            CreatedBy = c.CreatedBy,
            StepNumber = c.StepNumber
        };
    }

    public IEnumerable<DomainEvent> Handle(PauseSequence c)
    {
        yield return new SequencePaused
        {
            ID = Guid.NewGuid(),
            AggregateID = c.AggregateID,
            Created = DateTime.UtcNow,
            CreatedBy = c.CreatedBy
        };
    }

    public IEnumerable<DomainEvent> Handle(ResumeSequence c)
    {
        yield return new SequenceResumed
        {
            ID = Guid.NewGuid(),
            AggregateID = c.AggregateID,
            Created = DateTime.UtcNow,
            CreatedBy = c.CreatedBy
        };
    }

    /// <summary>
    /// The new count is the current count plus one. MaxFollowUps and OnNoResponse on the command
    /// are not read here.
    /// </summary>
    public IEnumerable<DomainEvent> Handle(QueueFollowUp c)
    {
        yield return new FollowUpQueued
        {
            ID = Guid.NewGuid(),
            AggregateID = c.AggregateID,
            Created = DateTime.UtcNow,
            CreatedBy = c.CreatedBy,
            FollowUpCount = FollowUpCount + 1,
            StepNumber = CurrentStep
        };
    }

    public IEnumerable<DomainEvent> Handle(CancelSequence c)
    {
        yield return new SequenceCancelled
        {
            ID = Guid.NewGuid(),
            AggregateID = c.AggregateID,
            Created = DateTime.UtcNow,
            CreatedBy = c.CreatedBy,
            Reason = c.Reason
        };
    }

    #endregion Command Handlers

    #region Event Handlers

    public void Apply(SequenceAssigned e)
    {
        OpportunityAggregateID = e.OpportunityAggregateID;
        SequenceTemplateID = e.SequenceTemplateID;
        TemplateName = e.TemplateName;
        ContactID = e.ContactID;
        TotalSteps = e.TotalSteps;
        CustomNotes = e.CustomNotes;
        Steps = e.Steps;
        IsActive = true;
    }

    /// <summary>
    /// Every time a step is entered, the status returns to PendingDraft and the follow-up count
    /// goes back to zero.
    /// </summary>
    public void Apply(SequenceStepEntered e)
    {
        CurrentStep = e.StepNumber;
        StepStatus = SequenceStepStatus.PendingDraft;
        FollowUpCount = 0;
    }

    /// <summary>
    /// Intentionally leaves state unchanged; the SequenceStepEntered event that follows changes
    /// CurrentStep.
    /// </summary>
    public void Apply(SequenceAdvanced _) { }

    public void Apply(SequencePaused _) => StepStatus = SequenceStepStatus.Paused;

    /// <summary>
    /// Resuming always returns the status to PendingDraft, whatever it was before the pause.
    /// </summary>
    public void Apply(SequenceResumed _) => StepStatus = SequenceStepStatus.PendingDraft;

    public void Apply(FollowUpQueued e)
    {
        FollowUpCount = e.FollowUpCount;
        StepStatus = SequenceStepStatus.FollowUpDue;
    }

    public void Apply(SequenceCompleted _)
    {
        StepStatus = SequenceStepStatus.Completed;
        IsActive = false;
    }

    public void Apply(SequenceCancelled _)
    {
        StepStatus = SequenceStepStatus.Cancelled;
        IsActive = false;
    }

    /// <summary>
    /// Replaces the whole step list and total. CurrentStep stays the same number even when the
    /// insertion lands before it.
    /// </summary>
    public void Apply(CustomStepInserted e)
    {
        Steps = e.UpdatedSteps;
        TotalSteps = e.NewTotalSteps;
    }

    #endregion Event Handlers
}
