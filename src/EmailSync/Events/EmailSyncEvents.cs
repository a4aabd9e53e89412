/*
 * Payloads of the three events the synced-email aggregate emits and replays. SyncedEmailCreated
 * repeats the creation command's fields one for one but has no status, because applying it always
 * sets New. SyncedEmailStatusUpdated carries the complete sorting result and replaces earlier
 * values when applied, with a null clearing a field. EmailLinkedToOpportunity holds a required
 * confidence, unlike the nullable confidence of a status update, and a LinkedAt time stamped by
 * the handler rather than supplied by the caller.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CRM.Core.Domain.EmailSync.Model.EmailSyncParts;
using TELTATRO.CRM.Core.Domain.Inbox.Model.InboxParts;

namespace TELTATRO.CRM.Core.Domain.EmailSync.Events
{
    public class SyncedEmailCreated : DomainEvent
    {
        public string GraphMessageID { get; set; } = "";
        public string Subject { get; set; } = "";
        public string FromEmail { get; set; } = "";
        public string FromName { get; set; } = "";
        public string ToEmails { get; set; } = "";
        public string? CcEmails { get; set; }
        public string BodyPreview { get; set; } = "";
        public string BodyHTML { get; set; } = "";
        public EmailDirection Direction { get; set; }
        public DateTime ReceivedDateUTC { get; set; }
        public string? ConversationID { get; set; }
        public string? WebLink { get; set; }
        public bool HasAttachments { get; set; }
        public Guid? MatchedContactID { get; set; }
        public string? MatchedOrgCode { get; set; }
    }

    public class SyncedEmailStatusUpdated : DomainEvent
    {
        public EmailSyncStatus Status { get; set; }
        public SortedAsType SortedAs { get; set; }
        public Guid? SortedEntityID { get; set; }
        public string? ProcessingNotes { get; set; }
        public string? ProposedActions { get; set; }
        public int? Confidence { get; set; }
    }

    public class EmailLinkedToOpportunity : DomainEvent
    {
        public Guid OpportunityAggregateID { get; set; }
        public int Confidence { get; set; }
        public string LinkSource { get; set; } = "";
        public string? LinkReason { get; set; }
        public DateTime LinkedAt { get; set; }
    }
}
