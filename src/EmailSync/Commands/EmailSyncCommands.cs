/*
 * Inputs accepted by the synced-email aggregate. Each handler turns its command into one event of
 * the same shape without checking it, so whatever values arrive here are recorded as given.
 * CreateSyncedEmail supplies the message and its match to a contact or organisation.
 * UpdateSyncedEmailStatus supplies a full replacement of the sorting result.
 * LinkEmailToOpportunity names the deal; the link time is not a command field because the handler
 * stamps it.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CRM.Core.Domain.EmailSync.Model.EmailSyncParts;
using TELTATRO.CRM.Core.Domain.Inbox.Model.InboxParts;

namespace TELTATRO.CRM.Core.Domain.EmailSync.Commands
{
    public class CreateSyncedEmail : DomainCommand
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

    public class UpdateSyncedEmailStatus : DomainCommand
    {
        public EmailSyncStatus Status { get; set; }
        public SortedAsType SortedAs { get; set; }
        public Guid? SortedEntityID { get; set; }
        public string? ProcessingNotes { get; set; }
        public string? ProposedActions { get; set; }
        public int? Confidence { get; set; }
    }

    public class LinkEmailToOpportunity : DomainCommand
    {
        public Guid OpportunityAggregateID { get; set; }
        public int Confidence { get; set; }
        public string LinkSource { get; set; } = "";
        public string? LinkReason { get; set; }
    }
}
