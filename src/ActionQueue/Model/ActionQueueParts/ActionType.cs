/*
 * Twelve action kinds numbered 0 to 11 by position; SendColdEmail is the default, and inserting a
 * member shifts every later number.
 */
namespace TELTATRO.CRM.Core.Domain.ActionQueue.Model.ActionQueueParts;

public enum ActionType
{
    SendColdEmail,
    SendFollowUp,
    SendLinkedInMessage,
    SendProposal,
    SendDemoInvite,
    BuildPoC,
    ScheduleCall,
    CreateHubSpotDeal,
    ReResearch,
    ArchiveLead,
    GenerateCollateral,
    Custom,
}
