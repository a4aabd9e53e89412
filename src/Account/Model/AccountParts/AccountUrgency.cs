/*
 * Three urgency levels: Cold is 0 and the default, Warm 1, Hot 2.
 */
namespace TELTATRO.CRM.Core.Domain.Account.Model.AccountParts;

public enum AccountUrgency
{
    Cold,
    Warm,
    Hot,
}
