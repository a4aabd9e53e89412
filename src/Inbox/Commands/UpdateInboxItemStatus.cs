/*
 * Supplies a full sorting result, not a patch: each value, null included, replaces the stored one
 * when the resulting event is applied.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CRM.Core.Domain.Inbox.Model.InboxParts;

namespace TELTATRO.CRM.Core.Domain.Inbox.Commands;

public class UpdateInboxItemStatus : DomainCommand
{
    public InboxItemStatus Status { get; set; }
    public SortedAsType SortedAs { get; set; }
    public Guid? SortedEntityID { get; set; }
    public string? ProcessingNotes { get; set; }
    public string? ProposedActions { get; set; }
    public string? ConversationHistory { get; set; }
    public int? Confidence { get; set; }
}
