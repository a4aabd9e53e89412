/*
 * Event recording a disqualification: the stage it left, a defined reason, and an optional trimmed
 * note.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CRM.Core.Domain.Opportunity.Model.OpportunityParts;

namespace TELTATRO.CRM.Core.Domain.Opportunity.Events;

public class OpportunityDisqualified : DomainEvent
{
    public OpportunityStage PreviousStage { get; set; }
    public DisqualificationReason Reason { get; set; }
    public string? Note { get; set; }
}
