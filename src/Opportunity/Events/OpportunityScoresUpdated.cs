/*
 * Event holding the full set of scores after merging, so Apply can overwrite all three fields.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CRM.Core.Domain.Account.Model.AccountParts;

namespace TELTATRO.CRM.Core.Domain.Opportunity.Events;

public class OpportunityScoresUpdated : DomainEvent
{
    public byte? WorkstreamScore { get; set; }
    public byte? B380Score { get; set; }
    public Recommendation? Recommendation { get; set; }
}
