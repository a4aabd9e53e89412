/*
 * Command creating an opportunity under a company; no stage is supplied because every new
 * opportunity starts at New.
 */
using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.Opportunity.Commands;

public class CreateOpportunity : DomainCommand
{
    public Guid CompanyAggregateID { get; set; }
    public string Name { get; set; } = "";
    public string? Description { get; set; }
    public string? Source { get; set; }
    public string? SourceDetail { get; set; }
    public string? AgentNotes { get; set; }
}
