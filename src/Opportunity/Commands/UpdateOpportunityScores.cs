/*
 * Command updating scores; at least one field must be set, and unset ones keep their current
 * values.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CRM.Core.Domain.Account.Model.AccountParts;

namespace TELTATRO.CRM.Core.Domain.Opportunity.Commands;

public class UpdateOpportunityScores : DomainCommand
{
    public byte? WorkstreamScore { get; set; }
    public byte? B380Score { get; set; }
    public Recommendation? Recommendation { get; set; }
}
