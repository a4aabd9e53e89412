/*
 * Nine step states numbered 0 to 8 by position; an unset value reads as PendingDraft.
 */
namespace TELTATRO.CRM.Core.Domain.Journey.Model.JourneyParts;

public enum SequenceStepStatus
{
    PendingDraft,
    PendingApproval,
    Approved,
    WaitingForReply,
    WaitingForManual,
    FollowUpDue,
    Completed,
    Paused,
    Cancelled,
}
