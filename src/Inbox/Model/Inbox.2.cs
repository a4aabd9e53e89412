using TELTATRO.CQRS.Core.Base;
using TELTATRO.CQRS.Core.CQRS;
using TELTATRO.CRM.Core.Domain.Inbox.Commands;
using TELTATRO.CRM.Core.Domain.Inbox.Events;
using TELTATRO.CRM.Core.Domain.Inbox.Model.InboxParts;

#pragma warning disable CS1591
namespace TELTATRO.CRM.Core.Domain.Inbox.Model
{
    /// <summary>
    /// Domain aggregate for InboxItem handling commands, events, and state.
    /// </summary>
    public class Inbox : Aggregate,

        IHandleCommand<CreateInboxItem>,
        IHandleCommand<UpdateInboxItemStatus>,

        IApplyEvent<InboxItemCreated>,
        IApplyEvent<InboxItemStatusUpdated>
    {
        /// <summary>
        /// The text content of the note.
        /// </summary>
        public string NoteText { get; set; } = "";

        /// <summary>
        /// The source of the inbox item (e.g., manual, email, api).
        /// </summary>
        public InboxItemSource Source { get; set; }

        /// <summary>
        /// Set to New on creation and afterwards only to the value carried by a status update,
        /// without checking the transition.
        /// </summary>
        public InboxItemStatus Status { get; set; }

        /// <summary>
        /// Tracks what entity type this note was sorted into.
        /// </summary>
        public SortedAsType SortedAs { get; set; } = SortedAsType.None;

        /// <summary>
        /// The ID of the context record (Organisation, Contact, Opportunity, Action)
        /// that this note was filed under.
        /// </summary>
        public Guid? SortedEntityID { get; set; }

        public string? ProcessingNotes { get; set; }

        public string? ProposedActions { get; set; }
        public string? ConversationHistory { get; set; }
        public int? Confidence { get; set; }

        #region Command Handlers

        /// <summary>
        /// Status is not carried on the event; applying InboxItemCreated sets it to New.
        /// </summary>
        public IEnumerable<DomainEvent> Handle(CreateInboxItem c)
        {
            yield return new InboxItemCreated
            {
                ID = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created = DateTime.UtcNow,
                CreatedBy = c.CreatedBy,
                NoteText = c.NoteText,
                Source = c.Source,
            };
        }

        /// <summary>
        /// Every field is overwritten, so a caller that leaves optional values null erases whatever
        /// was stored before.
        /// </summary>
        public IEnumerable<DomainEvent> Handle(UpdateInboxItemStatus c)
        {
            yield return new InboxItemStatusUpdated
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
                ConversationHistory = c.ConversationHistory,
                Confidence = c.Confidence,
            };
        }

        #endregion Command Handlers

        #region Event Handlers

        public void Apply(InboxItemCreated e)
        {
            NoteText = e.NoteText;
            Source = e.Source;
            Status = InboxItemStatus.New;
        }

        /// <summary>
        /// Overwrites all sorting fields together, mirroring the command handler.
        /// </summary>
        public void Apply(InboxItemStatusUpdated e)
        {
            Status = e.Status;
            SortedAs = e.SortedAs;
            SortedEntityID = e.SortedEntityID;
            ProcessingNotes = e.ProcessingNotes;
            ProposedActions = e.ProposedActions;
            ConversationHistory = e.ConversationHistory;
            Confidence = e.Confidence;
        }

        #endregion Event Handlers
    }
}
#pragma warning restore CS1591
