/*
 * Six action states numbered 0 to 5 by position; an unset status reads as Pending.
 */
namespace TELTATRO.CRM.Core.Domain.ActionQueue.Model.ActionQueueParts;

public enum ActionStatus
{
    Pending,
    Approved,
    Rejected,
    Executed,
    Expired,
    Cancelled,
}
