/*
 * Command to disqualify; Reason is nullable, but the handler rejects null or undefined values.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CRM.Core.Domain.Opportunity.Model.OpportunityParts;

namespace TELTATRO.CRM.Core.Domain.Opportunity.Commands;

public class DisqualifyOpportunity : DomainCommand
{
    public DisqualificationReason? Reason { get; set; }
    public string? Note { get; set; }
}
