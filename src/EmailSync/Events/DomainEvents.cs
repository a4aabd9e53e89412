/*
 * Defines three event payloads, each derived from DomainEvent, that match the command classes
 * property for property for linking, creating and status-updating a synced email.
 * EmailLinkedToOpportunity alone adds LinkedAt to record when the link was made. The strings
 * without initializers are null unless set.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CRM.Core.Domain.EmailSync.Model.EmailSyncParts;
using TELTATRO.CRM.Core.Domain.Inbox.Model.InboxParts;

namespace TELTATRO.CRM.Core.Domain.EmailSync.Events
{
    public class EmailLinkedToOpportunity : DomainEvent
    {
        public Guid OpportunityAggregateID { get; set; }
        public string LinkSource { get; set; } = "";
        public int Confidence { get; set; }
        public string LinkReason { get; set; }
        /// <summary>
        /// Has no initializer, so an unset value is DateTime.MinValue; nothing here fixes its kind
        /// as UTC or local.
        /// </summary>
        public DateTime LinkedAt { get; set; }
    }

    public class SyncedEmailCreated : DomainEvent
    {
        public string GraphMessageID { get; set; } = "";
        public string Subject { get; set; } = "";
        public string FromEmail { get; set; } = "";
        public string FromName { get; set; } = "";
        public string ToEmails { get; set; } = "";
        public string CcEmails { get; set; }
        public string BodyPreview { get; set; } = "";
        public string BodyHTML { get; set; } = "";
        public EmailDirection Direction { get; set; }
        /// <summary>
        /// The UTC suffix is only a naming rule; DateTime itself does not enforce the kind.
        /// </summary>
        public DateTime ReceivedDateUTC { get; set; }
        public string ConversationID { get; set; }
        public string WebLink { get; set; }
        public bool HasAttachments { get; set; }
        public Guid? MatchedContactID { get; set; }
        public string MatchedOrgCode { get; set; }
    }

    public class SyncedEmailStatusUpdated : DomainEvent
    {
        public EmailSyncStatus Status { get; set; }
        public SortedAsType SortedAs { get; set; }
        public Guid? SortedEntityID { get; set; }
        public string ProcessingNotes { get; set; }
        public string ProposedActions { get; set; }
        /// <summary>
        /// Null leaves confidence unset, unlike the non-nullable Confidence on
        /// EmailLinkedToOpportunity.
        /// </summary>
        public int? Confidence { get; set; }
    }
}
