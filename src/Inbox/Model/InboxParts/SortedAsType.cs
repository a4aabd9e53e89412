/*
 * Four sort targets with None as 0, so an unset value reads as None.
 */
namespace TELTATRO.CRM.Core.Domain.Inbox.Model.InboxParts;

public enum SortedAsType
{
    None,
    Lead,
    Contact,
    Opportunity,
}
