/*
 * Holds one account's read-model fields: its identity and contact details, classification,
 * external listings, scores and campaign, linked contacts, and archive and audit stamps.
 */
using TELTATRO.CRM.Core.Model.OrganizationAccountParts;

namespace TELTATRO.CRM.Core.Model;

/// <summary>
/// Read-model row of an account, keyed by the account's aggregate ID. Written by
/// OrganizationAccountWriteHandler; enums are stored by their names.
/// </summary>
public class OrganizationAccount
{
    public Guid _id { get; set; }
    public string? OrgCode { get; set; }
    public string? OrgName { get; set; }
    public string? OrgPhone { get; set; }
    public string? OrgWebsite { get; set; }
    /// <summary>
    /// Holds the enum name, for example "Lead", as the account tests assert.
    /// </summary>
    public string? AccountStatus { get; set; }
    public string? AccountUrgency { get; set; }
    public string? Group { get; set; }
    public string? IndustryVertical { get; set; }
    public string? Source { get; set; }
    public string? SourceDetail { get; set; }
    public string? TechStack { get; set; }
    public string? GooglePlacesID { get; set; }
    public decimal? GoogleRating { get; set; }
    public int? GoogleReviewCount { get; set; }
    public string? City { get; set; }
    public string? State { get; set; }
    public string? Address { get; set; }
    public string? LinkedInURL { get; set; }
    public string? HubSpotCompanyID { get; set; }
    public int? EmployeeCountEstimate { get; set; }
    /// <summary>
    /// Both scores are bytes, so they range from 0 to 255; the tests store 7 and 40.
    /// </summary>
    public byte? WorkstreamScore { get; set; }
    public byte? B380Score { get; set; }
    public string? Recommendation { get; set; }
    public string? CampaignCode { get; set; }
    public string? LeadNotes { get; set; }
    /// <summary>
    /// Stays null when the account is created without a primary contact, as
    /// CreateWithoutContact_WritesNoContact checks.
    /// </summary>
    public AccountLinkedContacts? AccountLinkedContacts { get; set; }
    public bool IsArchived { get; set; }
    public DateTime DateCreated { get; set; }
    public DateTime DateUpdated { get; set; }
    public string? UpdatedBy { get; set; }
}
