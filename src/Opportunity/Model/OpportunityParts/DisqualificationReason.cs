/*
 * Five reasons numbered 0 to 4, with Other last at 4; the default is NotICP.
 */
namespace TELTATRO.CRM.Core.Domain.Opportunity.Model.OpportunityParts;

public enum DisqualificationReason
{
    NotICP,
    NoBudget,
    NoUrgency,
    PreCommittedToOtherSolution,
    Other,
}
