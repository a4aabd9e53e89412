/*
 * Event marking an opportunity archived, with an optional free-text reason.
 */
using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.Opportunity.Events;

public class OpportunityArchived : DomainEvent
{
    public string? Reason { get; set; }
}
