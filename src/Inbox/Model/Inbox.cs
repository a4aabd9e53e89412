/*
 * Event-sourced state for one incoming note, created from its text and source and then updated as
 * it is sorted. Each Handle method turns a command into a single event without changing state. The
 * Apply methods copy the event data onto the aggregate, and the read-model writer copies the same
 * events into its store.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CQRS.Core.CQRS;
using TELTATRO.CRM.Core.Domain.Inbox.Commands;
using TELTATRO.CRM.Core.Domain.Inbox.Events;
using TELTATRO.CRM.Core.Domain.Inbox.Model.InboxParts;

namespace TELTATRO.CRM.Core.Domain.Inbox.Model;

public class Inbox : Aggregate,
    IHandleCommand<CreateInboxItem>,
    IHandleCommand<UpdateInboxItemStatus>,
    IApplyEvent<InboxItemCreated>,
    IApplyEvent<InboxItemStatusUpdated>
{
    public string NoteText { get; set; } = "";
    public InboxItemSource Source { get; set; }

    public InboxItemStatus Status { get; set; }
    public SortedAsType SortedAs { get; set; }
    public Guid? SortedEntityID { get; set; }
    public string? ProcessingNotes { get; set; }
    public string? ProposedActions { get; set; }
    public string? ConversationHistory { get; set; }
    public int? Confidence { get; set; }

    public IEnumerable<DomainEvent> Handle(CreateInboxItem c)
    {
        yield return new InboxItemCreated
        {
            ID = Guid.NewGuid(),
            AggregateID = c.AggregateID,
            Created = DateTime.UtcNow,
            CreatedBy = c.CreatedBy,
            NoteText = c.NoteText,
            Source = c.Source
        };
    }

    /// <summary>
    /// Every field is copied from the command, so a status update replaces the whole sorting
    /// result: a field left null on the command clears the value recorded before.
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
            Confidence = c.Confidence
        };
    }

    /// <summary>
    /// Only Status is set explicitly; SortedAs and the other sorting fields keep their defaults
    /// until the first status update.
    /// </summary>
    public void Apply(InboxItemCreated e)
    {
        NoteText = e.NoteText;
        Source = e.Source;
        Status = InboxItemStatus.New;
    }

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
}
