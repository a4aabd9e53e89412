/*
 * Marks whether an account record stands for an organization or a person.
 */
namespace TELTATRO.CRM.Core.Domain.Account.Model.AccountParts
{
    public enum AccountRecordType
    {
        Organization,
        Person
    }
}
