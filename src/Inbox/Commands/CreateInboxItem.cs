/*
 * Asks to record a note; it produces one creation event with the same text and source.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CRM.Core.Domain.Inbox.Model.InboxParts;

namespace TELTATRO.CRM.Core.Domain.Inbox.Commands;

public class CreateInboxItem : DomainCommand
{
    public string NoteText { get; set; } = "";
    public InboxItemSource Source { get; set; }
}
