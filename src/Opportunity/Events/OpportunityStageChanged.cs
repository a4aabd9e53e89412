/*
 * Event for an ordinary stage move, recording both ends; the handler never raises it with
 * Disqualified as either stage.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CRM.Core.Domain.Opportunity.Model.OpportunityParts;

namespace TELTATRO.CRM.Core.Domain.Opportunity.Events;

public class OpportunityStageChanged : DomainEvent
{
    public OpportunityStage PreviousStage { get; set; }
    public OpportunityStage NewStage { get; set; }
    public string? Reason { get; set; }
}
