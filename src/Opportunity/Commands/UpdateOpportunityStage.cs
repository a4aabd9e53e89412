/*
 * Command for an ordinary stage move; Disqualified is refused here in favour of
 * DisqualifyOpportunity.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CRM.Core.Domain.Opportunity.Model.OpportunityParts;

namespace TELTATRO.CRM.Core.Domain.Opportunity.Commands;

public class UpdateOpportunityStage : DomainCommand
{
    public OpportunityStage NewStage { get; set; }
    public string? Reason { get; set; }
}
