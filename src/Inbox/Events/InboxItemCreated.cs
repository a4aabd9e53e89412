/*
 * Records a new note and where it came from; its status starts as New.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CRM.Core.Domain.Inbox.Model.InboxParts;

namespace TELTATRO.CRM.Core.Domain.Inbox.Events;

public class InboxItemCreated : DomainEvent
{
    public string NoteText { get; set; } = "";
    public InboxItemSource Source { get; set; }
}
