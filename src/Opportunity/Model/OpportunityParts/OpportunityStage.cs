/*
 * Thirteen stages numbered 0 to 12 by position; New is the default, and reordering members changes
 * the number of each one moved.
 */
namespace TELTATRO.CRM.Core.Domain.Opportunity.Model.OpportunityParts;

public enum OpportunityStage
{
    New,
    Researched,
    Qualified,
    OutreachDrafted,
    OutreachSent,
    Replied,
    MeetingScheduled,
    ProposalSent,
    ClosedWon,
    ClosedLost,
    Nurture,
    Stale,
    Disqualified,
}
