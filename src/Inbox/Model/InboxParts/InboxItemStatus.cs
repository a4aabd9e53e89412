/*
 * Five inbox item states numbered 0 to 4 by position; an unset value reads as New.
 */
namespace TELTATRO.CRM.Core.Domain.Inbox.Model.InboxParts;

public enum InboxItemStatus
{
    New,
    Processing,
    Sorted,
    Error,
    Deleted,
}
