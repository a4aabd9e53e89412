/*
 * Two input origins: Typed is 0 and the default, Voice is 1.
 */
namespace TELTATRO.CRM.Core.Domain.Inbox.Model.InboxParts;

public enum InboxItemSource
{
    Typed,
    Voice,
}
