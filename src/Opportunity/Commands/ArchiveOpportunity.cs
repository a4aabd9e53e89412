/*
 * Command to archive; repeating it on an archived opportunity yields nothing.
 */
using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.Opportunity.Commands;

public class ArchiveOpportunity : DomainCommand
{
    public string? Reason { get; set; }
}
