using TELTATRO.CQRS.Core.Base;
using TELTATRO.CRM.Core.Domain.Inbox.Model.InboxParts;

#pragma warning disable CS1591
namespace TELTATRO.CRM.Core.Domain.Inbox.Events
{
    /// <summary>
    /// Event raised when an Inbox item is created.
    /// </summary>
    public class InboxItemCreated : DomainEvent
    {
        /// <summary>
        /// The text content of the note.
        /// </summary>
        public string NoteText { get; set; } = "";

        /// <summary>
        /// The source of the inbox item (e.g., manual, email, api).
        /// </summary>
        public InboxItemSource Source { get; set; }
    }

    /// <summary>
    /// Event raised when an InboxItem status is updated (typically by an AI agent)
    /// </summary>
    public class InboxItemStatusUpdated : DomainEvent
    {
        /// <summary>
        /// The new processing status.
        /// </summary>
        public InboxItemStatus Status { get; set; }

        /// <summary>
        /// The type of record this note was sorted into (Organisation, Contact, Opportunity, Action).
        /// </summary>
        public SortedAsType SortedAs { get; set; } = SortedAsType.None;

        /// <summary>
        /// The ID of the context record that this note was filed under.
        /// </summary>
        public Guid? SortedEntityID { get; set; }

        /// <summary>
        /// Notes from the agent about its processing decisions.
        /// </summary>
        public string? ProcessingNotes { get; set; }

        /// <summary>
        /// JSON representation of proposed actions (e.g., create contact, update fields).
        /// </summary>
        public string? ProposedActions { get; set; }

        /// <summary>
        /// The agent's reasoning and conversation history for this item.
        /// </summary>
        public string? ConversationHistory { get; set; }

        /// <summary>
        /// Confidence score (0-100) of the agent's assessment.
        /// </summary>
        public int? Confidence { get; set; }
    }
}
#pragma warning restore CS1591
