/*
 * Event-sourced state machine that tracks one contact-and-opportunity journey through an ordered
 * list of steps. Each Handle method turns a command into one or more events; it reads the current
 * state but never changes it. The matching Apply methods are the only place state changes, so
 * replaying the stored events rebuilds the journey. SequenceStepEntered carries every step move,
 * whether it comes from assignment, advancing or GoToStep, and it resets the step status and the
 * follow-up count. Completion and cancellation both clear IsActive.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CQRS.Core.CQRS;
using TELTATRO.CRM.Core.Domain.Journey.Commands;
using TELTATRO.CRM.Core.Domain.Journey.Events;
using TELTATRO.CRM.Core.Domain.Journey.Model.JourneyParts;

namespace TELTATRO.CRM.Core.Domain.Journey.Model;

/// <summary>
/// Represents the ongoing relationship between a Contact and a Process (Opportunity).
/// NOT a business process — the journey type is just a label.
/// Any business process can use this relationship event machine.
/// Loose coupling: Contact + Opportunity referenced by ID, not nested.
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
    // Relationship
    // The relationship this journey represents: Contact <-> Opportunity <-> Organisation
    // ContactID is null for organisation-only journeys (relationship NURTURE)
    public Guid OpportunityAggregateID { get; set; }

    public Guid? ContactID { get; set; }

    // Journey machine (relationship event machine)
    public int SequenceTemplateID { get; set; }
    public string TemplateName { get; set; } = "";
    /// <summary>
    /// One-based position of the step in progress, set by SequenceStepEntered and moved up by a
    /// custom step inserted before it. GoToStep checks no range, so this value can fall outside 1
    /// to TotalSteps.
    /// </summary>
    public int CurrentStep { get; set; }

    // Progress tracking
    public SequenceStepStatus StepStatus { get; set; }
    /// <summary>
    /// Number of follow-ups queued for the current step; it goes back to 0 whenever any step is
    /// entered.
    /// </summary>
    public int FollowUpCount { get; set; }
    /// <summary>
    /// Taken from the assignment command rather than counted from Steps, then replaced by the list
    /// length after each custom insert; AdvanceSequence compares CurrentStep with it.
    /// </summary>
    public int TotalSteps { get; set; }

    // Custom notes added by operator
    public string? CustomNotes { get; set; }

    // Template steps captured at assignment — full journey from day one
    public List<SequenceStep> Steps { get; set; } = new();

    /// <summary>
    /// Set true on assignment and false on completion or cancellation; pausing leaves it true.
    /// </summary>
    public bool IsActive { get; set; }

    /// <summary>
    /// Command handler — receives intent, returns events describing what happened.
    /// </summary>
    public IEnumerable<DomainEvent> Handle(AssignSequence c)
    {
        // The two events come in this order so that replay first loads the template data and then
        // sets CurrentStep through the step-entered event, because Apply(SequenceAssigned) never
        // sets the step. As in every handler here, nothing runs and no state is read until the
        // caller enumerates the result.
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
    /// Example with TotalSteps 5: at step 3 this yields an advance from 3 to 4, then entry into
    /// step 4. At step 5, or at a later step reached through GoToStep, it yields only
    /// SequenceCompleted, and CurrentStep stays where it was.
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
        }
        else
        {
            var nextStep = CurrentStep + 1;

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

            // The advance event changes no state by itself; this second event is what moves
            // CurrentStep and resets the status and the follow-up count.
            yield return new SequenceStepEntered
            {
                ID = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created = DateTime.UtcNow,
                CreatedBy = c.CreatedBy,
                StepNumber = nextStep
            };
        }
    }

    /// <summary>
    /// Inserts a custom step into the journey at any position — past, present or future.
    /// All steps after AfterStep are automatically renumbered.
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

        // Build the full updated steps list — insert and renumber
        var updatedSteps = Steps.Select(s => new SequenceStep
        {
            StepNumber = s.StepNumber, Name = s.Name, ActionType = s.ActionType,
            Channel = s.Channel, WaitFor = s.WaitFor, IsCustom = s.IsCustom
        }).ToList();
        // The list index equals AfterStep because steps are one-based. With steps 1 to 4 and
        // AfterStep 2, the new step lands at index 2 and becomes step 3, and the old steps 3 and 4
        // become 4 and 5. A negative AfterStep, or one larger than the step count, makes Insert
        // throw ArgumentOutOfRangeException.
        updatedSteps.Insert(c.AfterStep, newStep);

        // Renumber all steps sequentially
        for (int i = 0; i < updatedSteps.Count; i++)
            updatedSteps[i].StepNumber = i + 1;

        // NewTotalSteps comes from the list length, so after an insert TotalSteps and Steps.Count
        // agree.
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
    /// Navigates the journey to any step — forward or backwards.
    /// The operator has full control over their journey.
    /// </summary>
    public IEnumerable<DomainEvent> Handle(GoToStep c)
    {
        // Just move to the step — don't complete even if past the end,
        // the operator may be exploring future steps
        yield return new SequenceStepEntered
        {
            ID = Guid.NewGuid(),
            AggregateID = c.AggregateID,
            Created = DateTime.UtcNow,
            CreatedBy = c.CreatedBy,
            StepNumber = c.StepNumber
        };
    }

    /// <summary>
    /// Changes only the status; CurrentStep and the follow-up count are kept as they are.
    /// </summary>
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

    /// <summary>
    /// Resuming always sets PendingDraft, whatever the status was before the pause, so a
    /// FollowUpDue status is not restored.
    /// </summary>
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
    /// The count is worked out from current state: after two follow-ups on one step the next event
    /// carries 3, and it starts again from 1 once another step is entered. The event also records
    /// CurrentStep, which ties the follow-up to the step it was queued for.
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

    /// <summary>
    /// Reason travels only on the event; Apply keeps nothing but the status and the active flag.
    /// </summary>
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

    /// <summary>
    /// Steps takes the event's own list object, and CurrentStep is left for the step-entered event
    /// that follows.
    /// </summary>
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
    /// Entering any step, whether by assignment, advance or GoToStep, starts it fresh as
    /// PendingDraft with no follow-ups.
    /// </summary>
    public void Apply(SequenceStepEntered e)
    {
        CurrentStep = e.StepNumber;
        StepStatus = SequenceStepStatus.PendingDraft;
        FollowUpCount = 0;
    }

    public void Apply(SequenceAdvanced e)
    {
        // Step number updated via SequenceStepEntered
    }

    public void Apply(SequencePaused e) => StepStatus = SequenceStepStatus.Paused;

    public void Apply(SequenceResumed e) => StepStatus = SequenceStepStatus.PendingDraft;

    public void Apply(FollowUpQueued e)
    {
        FollowUpCount = e.FollowUpCount;
        StepStatus = SequenceStepStatus.FollowUpDue;
    }

    /// <summary>
    /// Leaves CurrentStep and Steps untouched, so a finished journey still shows the step where it
    /// stopped.
    /// </summary>
    public void Apply(SequenceCompleted e)
    {
        StepStatus = SequenceStepStatus.Completed;
        IsActive = false;
    }

    public void Apply(SequenceCancelled e)
    {
        StepStatus = SequenceStepStatus.Cancelled;
        IsActive = false;
    }

    /// <summary>
    /// Replaces the whole list with the renumbered one from the event, so replay gives the same
    /// numbering whatever list was held before. A step inserted before the current one moves the
    /// current step's number up with it.
    /// </summary>
    public void Apply(CustomStepInserted e)
    {
        Steps = e.UpdatedSteps;
        TotalSteps = e.NewTotalSteps;
        if (e.AfterStep < CurrentStep)
            CurrentStep++;
    }
}
