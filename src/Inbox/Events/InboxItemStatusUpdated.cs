/*
 * Carries a complete sorting result; the aggregate and the read model both overwrite all their
 * sorting fields with these values, nulls included.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CRM.Core.Domain.Inbox.Model.InboxParts;

namespace TELTATRO.CRM.Core.Domain.Inbox.Events;

public class InboxItemStatusUpdated : DomainEvent
{
    public InboxItemStatus Status { get; set; }
    public SortedAsType SortedAs { get; set; }
    public Guid? SortedEntityID { get; set; }
    public string? ProcessingNotes { get; set; }
    public string? ProposedActions { get; set; }
    public string? ConversationHistory { get; set; }
    public int? Confidence { get; set; }
}
