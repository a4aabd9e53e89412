/*
 * Records one synced mailbox message as an event-sourced aggregate. Each command handler checks
 * nothing and yields exactly one event built from the command, and the matching Apply method
 * copies that event onto the aggregate's properties. Creating a message fills in its message
 * fields and starts its status at New. A status update replaces the whole sorting result at once,
 * and a deal link records which opportunity the message belongs to. Every event gets a fresh ID
 * and a Created stamp read from the server clock, not taken from the command.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CQRS.Core.CQRS;
using TELTATRO.CRM.Core.Domain.EmailSync.Model.EmailSyncParts;
using TELTATRO.CRM.Core.Domain.Inbox.Model.InboxParts;
using TELTATRO.CRM.Core.Domain.EmailSync.Commands;
using TELTATRO.CRM.Core.Domain.EmailSync.Events;

namespace TELTATRO.CRM.Core.Domain.EmailSync.Model
{
    public class EmailSync : Aggregate,
        IHandleCommand<CreateSyncedEmail>,
        IHandleCommand<UpdateSyncedEmailStatus>,
        IHandleCommand<LinkEmailToOpportunity>,
        IApplyEvent<SyncedEmailCreated>,
        IApplyEvent<SyncedEmailStatusUpdated>,
        IApplyEvent<EmailLinkedToOpportunity>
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
        /// <summary>
        /// Starts as New when the creation event is applied, and afterwards changes only through
        /// status-update events.
        /// </summary>
        public EmailSyncStatus Status { get; set; }
        public SortedAsType SortedAs { get; set; }
        public Guid? SortedEntityID { get; set; }
        public string? ProcessingNotes { get; set; }
        public string? ProposedActions { get; set; }
        /// <summary>
        /// Set only by status updates; the confidence carried on an opportunity link is never
        /// stored here.
        /// </summary>
        public int? Confidence { get; set; }
        /// <summary>
        /// Holds only the most recent link, because applying a later link event replaces the
        /// earlier ID.
        /// </summary>
        public Guid? LinkedOpportunityID { get; set; }

        public IEnumerable<DomainEvent> Handle(CreateSyncedEmail c)
        {
            yield return new SyncedEmailCreated
            {
                ID = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created = DateTime.UtcNow,
                CreatedBy = c.CreatedBy,
                GraphMessageID = c.GraphMessageID,
                Subject = c.Subject,
                FromEmail = c.FromEmail,
                FromName = c.FromName,
                ToEmails = c.ToEmails,
                CcEmails = c.CcEmails,
                BodyPreview = c.BodyPreview,
                BodyHTML = c.BodyHTML,
                Direction = c.Direction,
                ReceivedDateUTC = c.ReceivedDateUTC,
                ConversationID = c.ConversationID,
                WebLink = c.WebLink,
                HasAttachments = c.HasAttachments,
                MatchedContactID = c.MatchedContactID,
                MatchedOrgCode = c.MatchedOrgCode
            };
        }

        public IEnumerable<DomainEvent> Handle(UpdateSyncedEmailStatus c)
        {
            // All six sorting fields are copied as given, so a null in the command clears a value
            // that an earlier update set once the event is applied.
            yield return new SyncedEmailStatusUpdated
            {
                ID = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created = DateTime.UtcNow,
                CreatedBy = c.CreatedBy,
                Status = c.Status,
                SortedAs = c.SortedAs,
                SortedEntityID = c.SortedEntityID,
                ProcessingNotes = c.ProcessingNotes,
                ProposedActions = c.ProposedActions,
                Confidence = c.Confidence
            };
        }

        public IEnumerable<DomainEvent> Handle(LinkEmailToOpportunity c)
        {
            // LinkedAt and Created read the clock in two separate calls, so they can differ by a
            // few ticks. LinkSource, LinkReason and Confidence stay only in the event, since the
            // Apply method below keeps just the opportunity ID.
            yield return new EmailLinkedToOpportunity
            {
                ID = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created = DateTime.UtcNow,
                CreatedBy = c.CreatedBy,
                OpportunityAggregateID = c.OpportunityAggregateID,
                Confidence = c.Confidence,
                LinkSource = c.LinkSource,
                LinkReason = c.LinkReason,
                LinkedAt = DateTime.UtcNow
            };
        }

        public void Apply(SyncedEmailCreated e)
        {
            GraphMessageID = e.GraphMessageID;
            Subject = e.Subject;
            FromEmail = e.FromEmail;
            FromName = e.FromName;
            ToEmails = e.ToEmails;
            CcEmails = e.CcEmails;
            BodyPreview = e.BodyPreview;
            BodyHTML = e.BodyHTML;
            Direction = e.Direction;
            ReceivedDateUTC = e.ReceivedDateUTC;
            ConversationID = e.ConversationID;
            WebLink = e.WebLink;
            HasAttachments = e.HasAttachments;
            MatchedContactID = e.MatchedContactID;
            MatchedOrgCode = e.MatchedOrgCode;
            // The creation event has no status field, so every newly created message starts at
            // New.
            Status = EmailSyncStatus.New;
        }

        /// <summary>
        /// Overwrites rather than merges, so after replay the sorting state equals the last
        /// status-update event applied.
        /// </summary>
        public void Apply(SyncedEmailStatusUpdated e)
        {
            Status = e.Status;
            SortedAs = e.SortedAs;
            SortedEntityID = e.SortedEntityID;
            ProcessingNotes = e.ProcessingNotes;
            ProposedActions = e.ProposedActions;
            Confidence = e.Confidence;
        }

        public void Apply(EmailLinkedToOpportunity e)
        {
            LinkedOpportunityID = e.OpportunityAggregateID;
        }
    }
}
