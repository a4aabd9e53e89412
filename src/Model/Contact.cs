namespace TELTATRO.CRM.Core.Model;

/// <summary>
/// Read-model row of a contact, written by ContactWriteHandler. It is also the payload that
/// CreateNewOrganizationAccountWithContact carries as the primary contact.
/// </summary>
public class Contact
{
    public Guid _id { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? Title { get; set; }
    public string? Email { get; set; }
    public string? MobilePhone { get; set; }
    public string? OfficePhone { get; set; }
    public string? OrgCode { get; set; }
    public string? OrgName { get; set; }
    /// <summary>"Contact" or "DecisionMaker".</summary>
    public string? ContactStatus { get; set; }
    public bool IsArchived { get; set; }
    public DateTime DateCreated { get; set; }
    public DateTime DateUpdated { get; set; }
    public string? UpdatedBy { get; set; }
}
