/*
 * Snapshot of an assignment: opportunity, optional contact, template, notes and captured steps.
 * StartingStep is not applied from this event; the step-entered event that follows sets the
 * current step.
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
