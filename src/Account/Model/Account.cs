/*
 * Event-sourced account aggregate. Each Handle method checks a command against the current state
 * and yields the domain events it produces. Each Apply method copies an event's data onto the
 * aggregate's properties, and no Handle method changes state itself. Partial updates come in two
 * styles. Some handlers fill omitted values from current state before emitting, so their Apply
 * assigns outright. Others emit nulls meaning "unchanged" and leave the merge to Apply.
 */
using System.ComponentModel.DataAnnotations;
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CQRS.Core.CQRS;
using TELTATRO.CQRS.Core.Exceptions;
using TELTATRO.CRM.Core.Domain.Account.Commands;
using TELTATRO.CRM.Core.Domain.Account.Events;
using TELTATRO.CRM.Core.Domain.Account.Model.AccountParts;

namespace TELTATRO.CRM.Core.Domain.Account.Model;

public class Account : Aggregate,
    // Account creation
    IHandleCommand<CreateNewOrganizationAccountWithContact>, IApplyEvent<NewOrganizationAccountCreated>,
    // Account CRUD
    IHandleCommand<UpdateAccountDetails>, IHandleCommand<ArchiveAccount>,
    IApplyEvent<AccountDetailsUpdated>, IApplyEvent<AccountArchived>,
    // Sales pipeline
    IHandleCommand<QualifyLead>, IHandleCommand<AssignCampaign>, IHandleCommand<SetLeadNotes>,
    IApplyEvent<LeadQualified>, IApplyEvent<CampaignAssigned>, IApplyEvent<LeadNotesUpdated>,
    // Reclassification
    IHandleCommand<ReclassifyAccount>, IApplyEvent<AccountReclassified>,
    // Contact links
    IHandleCommand<LinkAccountContacts>, IApplyEvent<AccountContactsLinked>,
    // Contacts
    IHandleCommand<AddContact>, IHandleCommand<UpdateContact>, IHandleCommand<ArchiveContact>,
    IApplyEvent<ContactAdded>, IApplyEvent<ContactUpdated>, IApplyEvent<ContactArchived>
{
    /// <summary>
    /// Contact IDs linked to the account by role, set by Apply(AccountContactsLinked), where a null
    /// keeps the current value.
    /// </summary>
    public Guid? PrimaryContactID { get; set; }
    public Guid? BillingContactID { get; set; }
    public Guid? TechnicalPrimaryContactID { get; set; }

    /// <summary>
    /// Rejects a command that changes nothing, then emits a complete classification with each
    /// omitted field filled from current state. For example, with stored group "North", a command
    /// supplying only a status yields that status, the current urgency and "North". A
    /// whitespace-only group counts as omitted, and a supplied group is trimmed.
    /// </summary>
    public IEnumerable<DomainEvent> Handle(ReclassifyAccount c)
    {
        // Because this method is an iterator, the exception is raised when the caller first
        // enumerates the result, not when Handle is called.
        if (c.AccountStatus is null && c.AccountUrgency is null && string.IsNullOrWhiteSpace(c.Group))
        {
            throw new DomainCommandException(c, "Nothing to change: supply an account status, urgency or group.");
        }

        // The event reuses the command's ID, unlike most handlers here, which mint a fresh GUID.
        yield return new AccountReclassified
        {
            ID = c.ID,
            AggregateID = c.AggregateID,
            Created = DateTime.UtcNow,
            CreatedBy = c.CreatedBy,
            AccountStatus = c.AccountStatus ?? AccountStatus,
            AccountUrgency = c.AccountUrgency ?? AccountUrgency,
            Group = string.IsNullOrWhiteSpace(c.Group) ? Group : c.Group.Trim()
        };
    }

    /// <summary>
    /// At least one role must be supplied. Omitted roles stay null in the event and Apply keeps the
    /// stored value, so a link can be set or replaced here but not cleared.
    /// </summary>
    public IEnumerable<DomainEvent> Handle(LinkAccountContacts c)
    {
        if (c.PrimaryContactID is null && c.BillingContactID is null && c.TechnicalPrimaryContactID is null)
        {
            throw new DomainCommandException(c,
                "Nothing to change: supply a primary, billing or technical primary contact.");
        }

        yield return new AccountContactsLinked
        {
            ID = c.ID,
            AggregateID = c.AggregateID,
            Created = DateTime.UtcNow,
            CreatedBy = c.CreatedBy,
            PrimaryContactID = c.PrimaryContactID,
            BillingContactID = c.BillingContactID,
            TechnicalPrimaryContactID = c.TechnicalPrimaryContactID
        };
    }

    /// <summary>
    /// Assigns all three without merging because Handle already merged. An event from Handle
    /// carries a null urgency only when the account had none.
    /// </summary>
    public void Apply(AccountReclassified e)
    {
        AccountStatus = e.AccountStatus;
        AccountUrgency = e.AccountUrgency;
        Group = e.Group;
    }

    /// <summary>
    /// A null ID keeps the stored link, so applying events in order leaves each role at its latest
    /// non-null value.
    /// </summary>
    public void Apply(AccountContactsLinked e)
    {
        PrimaryContactID = e.PrimaryContactID ?? PrimaryContactID;
        BillingContactID = e.BillingContactID ?? BillingContactID;
        TechnicalPrimaryContactID = e.TechnicalPrimaryContactID ?? TechnicalPrimaryContactID;
    }

    /// <summary>
    /// Copies the command's contact fields into the event. ContactID comes from the command, so the
    /// caller chooses the contact's identity.
    /// </summary>
    public IEnumerable<DomainEvent> Handle(AddContact c)
    {
        yield return new ContactAdded
        {
            ID = Guid.NewGuid(),
            AggregateID = c.AggregateID,
            Created = DateTime.UtcNow,
            CreatedBy = c.CreatedBy,
            ContactID = c.ContactID,
            FirstName = c.FirstName,
            LastName = c.LastName,
            Title = c.Title,
            Email = c.Email,
            MobilePhone = c.MobilePhone,
            OfficePhone = c.OfficePhone,
            OrgCode = c.OrgCode,
            OrgName = c.OrgName,
            IsDecisionMaker = c.IsDecisionMaker
        };
    }

    /// <summary>
    /// Unlike ContactAdded, this event carries no OrgCode or OrgName.
    /// </summary>
    public IEnumerable<DomainEvent> Handle(UpdateContact c)
    {
        yield return new ContactUpdated
        {
            ID = Guid.NewGuid(),
            AggregateID = c.AggregateID,
            Created = DateTime.UtcNow,
            CreatedBy = c.CreatedBy,
            ContactID = c.ContactID,
            FirstName = c.FirstName,
            LastName = c.LastName,
            Title = c.Title,
            Email = c.Email,
            MobilePhone = c.MobilePhone,
            OfficePhone = c.OfficePhone,
            IsDecisionMaker = c.IsDecisionMaker
        };
    }

    /// <summary>
    /// Identifies the contact by ContactID alone. The aggregate holds no contact list, so any ID
    /// yields an event.
    /// </summary>
    public IEnumerable<DomainEvent> Handle(ArchiveContact c)
    {
        yield return new ContactArchived
        {
            ID = Guid.NewGuid(),
            AggregateID = c.AggregateID,
            Created = DateTime.UtcNow,
            CreatedBy = c.CreatedBy,
            ContactID = c.ContactID
        };
    }

    public void Apply(ContactAdded e)
    {
    }

    public void Apply(ContactUpdated e)
    {
    }

    public void Apply(ContactArchived e)
    {
    }

    /// <summary>
    /// FriendlyID comes from the creation event. IsArchived is set by Apply(AccountArchived) and
    /// checked by Handle(ArchiveAccount).
    /// </summary>
    public string FriendlyID { get; set; }
    public bool IsArchived { get; set; }
    public DateTime DateCreated { get; set; }
    public string CreatedBy { get; set; }
    public DateTime DateUpdated { get; set; }
    public string UpdatedBy { get; set; }

    public DateTime FirstEngagementDate { get; set; }

    #region Attributes

    /// <summary>
    /// As a non-nullable enum, this holds 0 until Apply(NewOrganizationAccountCreated) sets it.
    /// </summary>
    [Required] public AccountStatus AccountStatus { get; set; }
    /// <summary>
    /// Nullable, unlike status. Once set, ReclassifyAccount cannot clear it, because a null in the
    /// command means keep the current value.
    /// </summary>
    public AccountUrgency? AccountUrgency { get; set; }
    public AccountRecordType AccountRecordType { get; set; }
    public string Group { get; set; }
    public string IndustryVertical { get; set; }
    public string Source { get; set; }
    public string SourceDetail { get; set; }
    public string TechStack { get; set; }

    // Google Places
    public string GooglePlacesID { get; set; }
    public decimal? GoogleRating { get; set; }
    public int? GoogleReviewCount { get; set; }

    // Location
    public string City { get; set; }
    public string State { get; set; }
    public string Address { get; set; }

    // Profile
    public string LinkedInURL { get; set; }
    public string HubSpotCompanyID { get; set; }
    public int? EmployeeCountEstimate { get; set; }

    #endregion

    /// <summary>
    /// Yields the creation event first, then a PrimaryContactCreated event only when the command
    /// carries a primary contact. Each event gets its own fresh ID and UtcNow timestamp.
    /// </summary>
    public IEnumerable<DomainEvent> Handle(CreateNewOrganizationAccountWithContact c)
    {
        yield return new NewOrganizationAccountCreated
        {
            ID = Guid.NewGuid(),
            AggregateID = c.AggregateID,
            Created = DateTime.UtcNow,
            CreatedBy = c.CreatedBy,
            AccountStatus = c.AccountStatus,
            AccountUrgency = c.AccountUrgency,
            Group = c.Group,
            OrgCode = c.OrgCode,
            OrgName = c.OrgName,
            OrgPhone = c.OrgPhone,
            OrgWebsite = c.OrgWebsite
        };

        if (c.PrimaryContact != null)
        {
            yield return new PrimaryContactCreated
            {
                ID = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created = DateTime.UtcNow,
                CreatedBy = c.CreatedBy,
                Contact = c.PrimaryContact
            };
        }
    }

    /// <summary>
    /// FriendlyID prefers OrgName and falls back to OrgCode only when the name is null, since ??
    /// tests for null and not for blank.
    /// </summary>
    public void Apply(NewOrganizationAccountCreated e)
    {
        AggregateID = e.AggregateID;
        DateCreated = e.Created;
        CreatedBy = e.CreatedBy;
        AccountStatus = e.AccountStatus;
        AccountUrgency = e.AccountUrgency;
        Group = e.Group;
        FriendlyID = e.OrgName ?? e.OrgCode;
    }

    /// <summary>
    /// Passes every field through as given, nulls included. Apply(AccountDetailsUpdated) and the
    /// read-model writer treat null as unchanged, so any non-null value, even a blank one, replaces
    /// the stored one.
    /// </summary>
    public IEnumerable<DomainEvent> Handle(UpdateAccountDetails c)
    {
        yield return new AccountDetailsUpdated
        {
            ID = Guid.NewGuid(),
            AggregateID = c.AggregateID,
            Created = DateTime.UtcNow,
            CreatedBy = c.CreatedBy,
            OrgCode = c.OrgCode,
            IndustryVertical = c.IndustryVertical,
            TechStack = c.TechStack,
            Source = c.Source,
            SourceDetail = c.SourceDetail,
            GooglePlacesID = c.GooglePlacesID,
            GoogleRating = c.GoogleRating,
            GoogleReviewCount = c.GoogleReviewCount,
            OrgName = c.OrgName,
            OrgPhone = c.OrgPhone,
            OrgWebsite = c.OrgWebsite,
            City = c.City,
            State = c.State,
            Address = c.Address,
            LinkedInURL = c.LinkedInURL,
            HubSpotCompanyID = c.HubSpotCompanyID,
            EmployeeCountEstimate = c.EmployeeCountEstimate
        };
    }

    /// <summary>
    /// An already archived account yields no events, so a repeated ArchiveAccount produces neither
    /// a second AccountArchived nor an error.
    /// </summary>
    public IEnumerable<DomainEvent> Handle(ArchiveAccount c)
    {
        if (IsArchived)
        {
            yield break;
        }

        yield return new AccountArchived
        {
            ID = Guid.NewGuid(),
            AggregateID = c.AggregateID,
            Created = DateTime.UtcNow,
            CreatedBy = c.CreatedBy,
            Reason = c.Reason
        };
    }

    /// <summary>
    /// For example, with stored City "Springfield" and an event with City null and State "X", City
    /// stays and State becomes "X".
    /// </summary>
    public void Apply(AccountDetailsUpdated e)
    {
        IndustryVertical = e.IndustryVertical ?? IndustryVertical;
        Source = e.Source ?? Source;
        SourceDetail = e.SourceDetail ?? SourceDetail;
        TechStack = e.TechStack ?? TechStack;
        GooglePlacesID = e.GooglePlacesID ?? GooglePlacesID;
        GoogleRating = e.GoogleRating ?? GoogleRating;
        GoogleReviewCount = e.GoogleReviewCount ?? GoogleReviewCount;
        City = e.City ?? City;
        State = e.State ?? State;
        Address = e.Address ?? Address;
        LinkedInURL = e.LinkedInURL ?? LinkedInURL;
        HubSpotCompanyID = e.HubSpotCompanyID ?? HubSpotCompanyID;
        EmployeeCountEstimate = e.EmployeeCountEstimate ?? EmployeeCountEstimate;
    }

    public void Apply(AccountArchived e)
    {
        IsArchived = true;
    }

    #region Sales pipeline qualification

    /// <summary>
    /// Byte scores, so each lies in 0–255. They are null until a LeadQualified event supplies them.
    /// </summary>
    public byte? WorkstreamScore { get; set; }
    public byte? B380Score { get; set; }
    public Recommendation? Recommendation { get; set; }

    /// <summary>Campaign this lead belongs to. Set by CampaignAssigned.</summary>
    public string CampaignCode { get; set; }

    /// <summary>Free-text lead notes. Set by LeadNotesUpdated.</summary>
    public string LeadNotes { get; set; }

    /// <summary>
    /// Follows the reclassification pattern. For example, with stored WorkstreamScore 40 and a
    /// command carrying only B380Score 70, the event has WorkstreamScore 40, B380Score 70 and the
    /// current recommendation.
    /// </summary>
    public IEnumerable<DomainEvent> Handle(QualifyLead c)
    {
        if (c.WorkstreamScore is null && c.B380Score is null && c.Recommendation is null)
        {
            throw new DomainCommandException(c, "Nothing to change: supply a workstream score, B380 score or recommendation.");
        }

        yield return new LeadQualified
        {
            ID = Guid.NewGuid(),
            AggregateID = c.AggregateID,
            Created = DateTime.UtcNow,
            CreatedBy = c.CreatedBy,
            WorkstreamScore = c.WorkstreamScore ?? WorkstreamScore,
            B380Score = c.B380Score ?? B380Score,
            Recommendation = c.Recommendation ?? Recommendation
        };
    }

    /// <summary>
    /// The code is copied as given, null included, and Apply assigns without merging, so a null
    /// clears the stored campaign.
    /// </summary>
    public IEnumerable<DomainEvent> Handle(AssignCampaign c)
    {
        yield return new CampaignAssigned
        {
            ID = Guid.NewGuid(),
            AggregateID = c.AggregateID,
            Created = DateTime.UtcNow,
            CreatedBy = c.CreatedBy,
            CampaignCode = c.CampaignCode
        };
    }

    /// <summary>
    /// Replaces the whole notes text, and a null clears it, because Apply does not merge.
    /// </summary>
    public IEnumerable<DomainEvent> Handle(SetLeadNotes c)
    {
        yield return new LeadNotesUpdated
        {
            ID = Guid.NewGuid(),
            AggregateID = c.AggregateID,
            Created = DateTime.UtcNow,
            CreatedBy = c.CreatedBy,
            LeadNotes = c.LeadNotes
        };
    }

    public void Apply(LeadQualified e)
    {
        WorkstreamScore = e.WorkstreamScore;
        B380Score = e.B380Score;
        Recommendation = e.Recommendation;
    }

    public void Apply(CampaignAssigned e)
    {
        CampaignCode = e.CampaignCode;
    }

    public void Apply(LeadNotesUpdated e)
    {
        LeadNotes = e.LeadNotes;
    }

    #endregion
}
