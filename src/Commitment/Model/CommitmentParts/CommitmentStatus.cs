/*
 * Three commitment states: Active is 0 and the default, Fulfilled 1, Cancelled 2.
 */
namespace TELTATRO.CRM.Core.Domain.Commitment.Model.CommitmentParts;

public enum CommitmentStatus
{
    Active,
    Fulfilled,
    Cancelled,
}
