/*
 * Three answers, Yes, Maybe and No, numbered 0 to 2; an unset value reads Yes.
 */
namespace TELTATRO.CRM.Core.Domain.Account.Model.AccountParts;

public enum Recommendation
{
    Yes,
    Maybe,
    No,
}
