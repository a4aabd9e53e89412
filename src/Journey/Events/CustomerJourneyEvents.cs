/*
 * Declares the domain events in a sequence's life, each deriving from DomainEvent and holding only
 * data. SequenceAssigned repeats the AssignSequence fields, but its StartingStep has no default,
 * so an unset value reads 0 rather than 1.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CRM.Core.Domain.Journey.Model.JourneyParts;

namespace TELTATRO.CRM.Core.Domain.Journey.Events;

public class SequenceAssigned : DomainEvent
{
    public Guid OpportunityAggregateID { get; set; }
    public int SequenceTemplateID { get; set; }
    public string TemplateName { get; set; } = "";
    public Guid? ContactID { get; set; }
    public int TotalSteps { get; set; }
    public int StartingStep { get; set; }
    public string? CustomNotes { get; set; }
    public List<SequenceStep> Steps { get; set; } = new();
}

public class SequenceStepEntered : DomainEvent
{
    public int StepNumber { get; set; }
    public string? StepName { get; set; }
}

/// <summary>
/// Records both ends of a move along with its trigger, for example FromStep 2 and ToStep 3.
/// </summary>
public class SequenceAdvanced : DomainEvent
{
    public SequenceAdvanceTrigger Trigger { get; set; }
    public int FromStep { get; set; }
    public int ToStep { get; set; }
}

/// <summary>
/// Paused, resumed and completed events carry no fields of their own.
/// </summary>
public class SequencePaused : DomainEvent { }

public class SequenceResumed : DomainEvent { }

public class FollowUpQueued : DomainEvent
{
    public int FollowUpCount { get; set; }
    public int StepNumber { get; set; }
}

public class SequenceCompleted : DomainEvent { }

public class SequenceCancelled : DomainEvent
{
    public string? Reason { get; set; }
}

/// <summary>
/// Holds the inserted step together with the whole revised step list and its new count.
/// </summary>
public class CustomStepInserted : DomainEvent
{
    public int AfterStep { get; set; }
    public SequenceStep NewStep { get; set; } = new();
    public List<SequenceStep> UpdatedSteps { get; set; } = new();
    public int NewTotalSteps { get; set; }
}
