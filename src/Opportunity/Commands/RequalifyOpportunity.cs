/*
 * Command to requalify; ReturnToStage must be an active, non-terminal stage.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CRM.Core.Domain.Opportunity.Model.OpportunityParts;

namespace TELTATRO.CRM.Core.Domain.Opportunity.Commands;

public class RequalifyOpportunity : DomainCommand
{
    public OpportunityStage ReturnToStage { get; set; }
}
