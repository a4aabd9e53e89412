/*
 * Defines the data-only events that an organization account and its contacts go through, from
 * creation to archival, qualification and reclassification. Each class derives from DomainEvent
 * and only carries values through public settable properties, with no logic of its own. Most
 * properties are nullable, so code that reads these events must allow for absent values.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CRM.Core.Domain.Account.Model.AccountParts;
using TELTATRO.CRM.Core.Model;

namespace TELTATRO.CRM.Core.Domain.Account.Events
{
    /// <summary>
    /// AccountStatus is the one non-nullable classification value here, while urgency and group may
    /// be absent when the account is created.
    /// </summary>
    public class NewOrganizationAccountCreated : DomainEvent
    {
        public AccountStatus AccountStatus { get; set; }
        public AccountUrgency? AccountUrgency { get; set; }
        public string? Group { get; set; }

        public string? OrgCode { get; set; }
        public string? OrgName { get; set; }
        public string? OrgPhone { get; set; }
        public string? OrgWebsite { get; set; }
    }

    /// <summary>
    /// Carries a whole Contact object, whereas ContactAdded below carries the contact's fields one
    /// by one.
    /// </summary>
    public class PrimaryContactCreated : DomainEvent
    {
        public Contact? Contact { get; set; }
    }

    public class ContactAdded : DomainEvent
    {
        public Guid ContactID { get; set; }
        public string? FirstName { get; set; }
        public string? LastName { get; set; }
        public string? Title { get; set; }
        public string? Email { get; set; }
        public string? MobilePhone { get; set; }
        public string? OfficePhone { get; set; }
        public string? OrgCode { get; set; }
        public string? OrgName { get; set; }
        public bool IsDecisionMaker { get; set; }
    }

    /// <summary>
    /// Holds the same contact fields as ContactAdded without OrgCode and OrgName, so an update
    /// carries no organization data.
    /// </summary>
    public class ContactUpdated : DomainEvent
    {
        public Guid ContactID { get; set; }
        public string? FirstName { get; set; }
        public string? LastName { get; set; }
        public string? Title { get; set; }
        public string? Email { get; set; }
        public string? MobilePhone { get; set; }
        public string? OfficePhone { get; set; }
        public bool IsDecisionMaker { get; set; }
    }

    /// <summary>
    /// Names the contact only by ContactID, and no other data travels with it.
    /// </summary>
    public class ContactArchived : DomainEvent
    {
        public Guid ContactID { get; set; }
    }

    /// <summary>
    /// Every field is nullable, and nothing here says whether a null means left unchanged or
    /// cleared.
    /// </summary>
    public class AccountDetailsUpdated : DomainEvent
    {
        public string? OrgCode { get; set; }
        public string? IndustryVertical { get; set; }
        public string? Source { get; set; }
        public string? SourceDetail { get; set; }
        public string? TechStack { get; set; }
        public string? GooglePlacesID { get; set; }
        public decimal? GoogleRating { get; set; }
        public int? GoogleReviewCount { get; set; }
        public string? OrgName { get; set; }
        public string? OrgPhone { get; set; }
        public string? OrgWebsite { get; set; }
        public string? City { get; set; }
        public string? State { get; set; }
        public string? Address { get; set; }
        public string? LinkedInURL { get; set; }
        public string? HubSpotCompanyID { get; set; }
        public int? EmployeeCountEstimate { get; set; }
    }

    public class AccountArchived : DomainEvent
    {
        public string? Reason { get; set; }
    }

    public class LeadQualified : DomainEvent
    {
        /// <summary>
        /// Both scores are bytes, so each value is limited to the range 0 to 255.
        /// </summary>
        public byte? WorkstreamScore { get; set; }
        public byte? B380Score { get; set; }
        public Recommendation? Recommendation { get; set; }
    }

    public class CampaignAssigned : DomainEvent
    {
        /// <summary>
        /// Defaults to an empty string rather than null.
        /// </summary>
        public string CampaignCode { get; set; } = "";
    }

    public class LeadNotesUpdated : DomainEvent
    {
        public string LeadNotes { get; set; } = "";
    }

    /// <summary>
    /// Carries the full classification after merging, so Apply can overwrite all three fields.
    /// </summary>
    public class AccountReclassified : DomainEvent
    {
        public AccountStatus AccountStatus { get; set; }
        public AccountUrgency? AccountUrgency { get; set; }
        public string? Group { get; set; }
    }
}
