using TELTATRO.CQRS.Core.Base;
using TELTATRO.CQRS.Core.CQRS;
using TELTATRO.CRM.Core.Domain.EmailSync.Commands;
using TELTATRO.CRM.Core.Domain.EmailSync.Events;
using TELTATRO.CRM.Core.Domain.EmailSync.Model.EmailSyncParts;
using TELTATRO.CRM.Core.Domain.Inbox.Model.InboxParts;

namespace TELTATRO.CRM.Core.Domain.EmailSync.Model
{
    /// <summary>
    /// Event-sourced aggregate for a synced email.
    /// </summary>
    public class EmailSync : 
        Aggregate, 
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
        public string CcEmails { get; set; }
        public string BodyPreview { get; set; } = "";
        public string BodyHTML { get; set; } = "";
        public EmailDirection Direction { get; set; }
        public DateTime ReceivedDateUTC { get; set; }
        public string ConversationID { get; set; }
        public string WebLink { get; set; }
        public bool HasAttachments { get; set; }
        public Guid? MatchedContactID { get; set; }
        public Guid? LinkedOpportunityID { get; set; }

        /// <summary>
        /// Filled only from the creation event; later events never change it.
        /// </summary>
        public string MatchedOrgCode { get; set; }
        
        public EmailSyncStatus Status { get; set; }
        public SortedAsType SortedAs { get; set; }
        public Guid? SortedEntityID { get; set; }
        public string ProcessingNotes { get; set; }
        public string ProposedActions { get; set; }
        public int? Confidence { get; set; }

        /// <summary>
        /// No validation here: every command produces a SyncedEmailCreated, so sending it again for
        /// the same aggregate re-applies the creation and resets Status to New.
        /// </summary>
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

        /// <summary>
        /// Replaces every sorting field at once; a null or default value in the command clears the
        /// earlier value rather than keeping it.
        /// </summary>
        public IEnumerable<DomainEvent> Handle(UpdateSyncedEmailStatus c)
        {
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

        /// <summary>
        /// No status check, so an email may be relinked; the latest event wins and
        /// LinkedOpportunityID holds only one opportunity at a time.
        /// </summary>
        public IEnumerable<DomainEvent> Handle(LinkEmailToOpportunity c)
        {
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

        /// <summary>
        /// Status is not carried on the event; creation always resets it to New during replay.
        /// </summary>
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
            Status = EmailSyncStatus.New;
        }

        public void Apply(SyncedEmailStatusUpdated e)
        {
            Status = e.Status;
            SortedAs = e.SortedAs;
            SortedEntityID = e.SortedEntityID;
            ProcessingNotes = e.ProcessingNotes;
            ProposedActions = e.ProposedActions;
            Confidence = e.Confidence;
        }
        
        /// <summary>
        /// Only the opportunity ID is kept on the aggregate; LinkSource, Confidence and LinkReason
        /// live on the event alone.
        /// </summary>
        public void Apply(EmailLinkedToOpportunity e)
        {
            LinkedOpportunityID = e.OpportunityAggregateID;
        }
    }
}
