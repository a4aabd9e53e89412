namespace TELTATRO.CRM.Core.Model.OrganizationAccountParts;

/// <summary>
/// The contacts tagged as an account's primary, billing and technical primary contact.
/// </summary>
public class AccountLinkedContacts
{
    public Guid? PrimaryContactID { get; set; }
    public Guid? BillingContactID { get; set; }
    public Guid? TechnicalPrimaryContactID { get; set; }
}
