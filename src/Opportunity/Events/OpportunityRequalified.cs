/*
 * Event returning a disqualified opportunity to the active stage named in ReturnedToStage.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CRM.Core.Domain.Opportunity.Model.OpportunityParts;

namespace TELTATRO.CRM.Core.Domain.Opportunity.Events;

public class OpportunityRequalified : DomainEvent
{
    public OpportunityStage ReturnedToStage { get; set; }
}
