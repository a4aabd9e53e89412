/*
 * Defines the request payloads for assigning and steering a customer's sequence on an opportunity.
 * Each class derives from DomainCommand and holds only properties, with no behaviour of its own.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CRM.Core.Domain.Journey.Model.JourneyParts;

namespace TELTATRO.CRM.Core.Domain.Journey.Commands;

public class AssignSequence : DomainCommand
{
    public Guid OpportunityAggregateID { get; set; }
    public int SequenceTemplateID { get; set; }
    public string TemplateName { get; set; } = "";
    public Guid? ContactID { get; set; }
    public int TotalSteps { get; set; }
    /// <summary>
    /// An unset starting step means 1, not 0.
    /// </summary>
    public int StartingStep { get; set; } = 1;
    public string? CustomNotes { get; set; }
    /// <summary>
    /// Starts as an empty list, so it is not null unless a caller assigns null.
    /// </summary>
    public List<SequenceStep> Steps { get; set; } = new();
}

public class AdvanceSequence : DomainCommand
{
    public SequenceAdvanceTrigger Trigger { get; set; }
}

/// <summary>
/// Pause and resume carry nothing beyond the fields inherited from DomainCommand.
/// </summary>
public class PauseSequence : DomainCommand { }

public class ResumeSequence : DomainCommand { }

public class QueueFollowUp : DomainCommand
{
    public int MaxFollowUps { get; set; }
    public string? OnNoResponse { get; set; }
}

public class CancelSequence : DomainCommand
{
    public string? Reason { get; set; }
}

public class InsertCustomStep : DomainCommand
{
    /// <summary>
    /// AfterStep is the existing step number the new step follows; Name and ActionType default to
    /// empty strings.
    /// </summary>
    public int AfterStep { get; set; }
    public string Name { get; set; } = "";
    public string ActionType { get; set; } = "";
    public string? Channel { get; set; }
    public string? WaitFor { get; set; }
}

public class GoToStep : DomainCommand
{
    public int StepNumber { get; set; }
}
