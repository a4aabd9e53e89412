/*
 * Five account states numbered 0 to 4 in order; an unset value reads as Lead.
 */
namespace TELTATRO.CRM.Core.Domain.Account.Model.AccountParts;

public enum AccountStatus
{
    Lead,
    Account,
    Customer,
    Inactive,
    Disqualified,
}
