/*
 * Command editing details; each null field leaves the stored value unchanged, so none can be
 * cleared.
 */
using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.Opportunity.Commands;

public class UpdateOpportunityDetails : DomainCommand
{
    public string? Name { get; set; }
    public string? Description { get; set; }
    public string? AgentNotes { get; set; }
    public string? Source { get; set; }
    public string? SourceDetail { get; set; }
}
