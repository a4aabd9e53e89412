using TELTATRO.CQRS.Core.Base;
using TELTATRO.CRM.Core.Domain.Account.Commands;
using TELTATRO.CRM.Core.Domain.Account.Events;
using TELTATRO.CRM.Core.Domain.Account.Model.AccountParts;
using TELTATRO.CQRS.Core.CQRS;
using System.ComponentModel.DataAnnotations;

namespace TELTATRO.CRM.Core.Domain.Account.Model
{
    /// <summary>
    /// Event-sourced company account. Handle methods turn commands into events without changing
    /// state, and Apply methods rebuild state from those events.
    /// </summary>
    public class Account :
        Aggregate,
        IHandleCommand<AddContact>,
        IHandleCommand<UpdateContact>,
        IHandleCommand<ArchiveContact>,
        IApplyEvent<ContactAdded>,
        IApplyEvent<ContactUpdated>,
        IApplyEvent<ContactArchived>,
        IHandleCommand<CreateNewOrganizationAccountWithContact>,
        IApplyEvent<NewOrganizationAccountCreated>,
        IHandleCommand<UpdateAccountDetails>,
        IHandleCommand<ArchiveAccount>,
        IApplyEvent<AccountDetailsUpdated>,
        IApplyEvent<AccountArchived>,
        IHandleCommand<QualifyLead>,
        IHandleCommand<AssignCampaign>,
        IHandleCommand<SetLeadNotes>,
        IApplyEvent<LeadQualified>,
        IApplyEvent<CampaignAssigned>,
        IApplyEvent<LeadNotesUpdated>
    {
        /// <summary>
        /// No check that the contact ID is new, so the same contact can be added twice.
        /// </summary>
        public IEnumerable<DomainEvent> Handle(AddContact c)
        {
            yield return new ContactAdded
            {
                ID             = Guid.NewGuid(),
                AggregateID    = c.AggregateID,
                Created        = DateTime.UtcNow,
                CreatedBy      = c.CreatedBy,
                ContactID      = c.ContactID,
                FirstName      = c.FirstName,
                LastName       = c.LastName,
                Title          = c.Title,
                Email          = c.Email,
                MobilePhone    = c.MobilePhone,
                OfficePhone    = c.OfficePhone,
                OrgCode        = c.OrgCode,
                OrgName        = c.OrgName,
                IsDecisionMaker = c.IsDecisionMaker
            };
        }

        public IEnumerable<DomainEvent> Handle(UpdateContact c)
        {
            yield return new ContactUpdated
            {
                ID             = Guid.NewGuid(),
                AggregateID    = c.AggregateID,
                Created        = DateTime.UtcNow,
                CreatedBy      = c.CreatedBy,
                ContactID      = c.ContactID,
                FirstName      = c.FirstName,
                LastName       = c.LastName,
                Title          = c.Title,
                Email          = c.Email,
                MobilePhone    = c.MobilePhone,
                OfficePhone    = c.OfficePhone,
                IsDecisionMaker = c.IsDecisionMaker
            };
        }

        public IEnumerable<DomainEvent> Handle(ArchiveContact c)
        {
            yield return new ContactArchived
            {
                ID          = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created     = DateTime.UtcNow,
                CreatedBy   = c.CreatedBy,
                ContactID   = c.ContactID
            };
        }

        /// <summary>
        /// Contact events change no aggregate state. Only their presence in the stream matters
        /// here.
        /// </summary>
        public void Apply(ContactAdded e) { }
        public void Apply(ContactUpdated e) { }
        public void Apply(ContactArchived e) { }

        public string FriendlyID { get; set; }
        public bool IsArchived { get; set; }
        public DateTime DateCreated { get; set; }
        public string CreatedBy { get; set; }
        public DateTime DateUpdated { get; set; }
        public string UpdatedBy { get; set; }
        public DateTime FirstEngagementDate { get; set; }
        [Required]
        public AccountStatus AccountStatus { get; set; }
        public AccountUrgency? AccountUrgency { get; set; }
        public AccountRecordType AccountRecordType { get; set; }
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
        /// Always emits the account event first and the primary contact event second. The read
        /// model needs the account row to exist before it can link the contact.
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

            // With no primary contact, only one event is produced.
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
        /// FriendlyID prefers the name and falls back to the code. With both null it stays null.
        /// </summary>
        public void Apply(NewOrganizationAccountCreated e)
        {
            this.AggregateID   = e.AggregateID;
            DateCreated        = e.Created;
            CreatedBy          = e.CreatedBy;
            AccountStatus      = e.AccountStatus;
            AccountUrgency     = e.AccountUrgency;
            Group              = e.Group;
            // FriendlyID is set only at creation, so a later name change does not update it.
            FriendlyID         = e.OrgName ?? e.OrgCode;
        }

        public IEnumerable<DomainEvent> Handle(UpdateAccountDetails c)
        {
            yield return new AccountDetailsUpdated
            {
                ID                = Guid.NewGuid(),
                AggregateID       = c.AggregateID,
                Created           = DateTime.UtcNow,
                CreatedBy         = c.CreatedBy,
                OrgCode           = c.OrgCode,
                IndustryVertical  = c.IndustryVertical,
                TechStack         = c.TechStack,
                Source            = c.Source,
                SourceDetail      = c.SourceDetail,
                GooglePlacesID    = c.GooglePlacesID,
                GoogleRating      = c.GoogleRating,
                GoogleReviewCount = c.GoogleReviewCount,
                OrgName           = c.OrgName,
                OrgPhone          = c.OrgPhone,
                OrgWebsite        = c.OrgWebsite,
                City              = c.City,
                State             = c.State,
                Address           = c.Address,
                LinkedInURL       = c.LinkedInURL,
                HubSpotCompanyID  = c.HubSpotCompanyID,
                EmployeeCountEstimate = c.EmployeeCountEstimate
            };
        }

        /// <summary>
        /// A second archive produces no event, because IsArchived is true once AccountArchived has
        /// been applied. That keeps the archive date at the first archive.
        /// </summary>
        public IEnumerable<DomainEvent> Handle(ArchiveAccount c)
        {
            if (IsArchived) yield break;
            yield return new AccountArchived
            {
                ID          = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created     = DateTime.UtcNow,
                CreatedBy   = c.CreatedBy,
                Reason      = c.Reason
            };
        }

        /// <summary>
        /// Same null-means-unchanged rule as the read model. The org code, name, phone and website
        /// are not held on the aggregate, so they are skipped here.
        /// </summary>
        public void Apply(AccountDetailsUpdated e)
        {
            IndustryVertical      = e.IndustryVertical      ?? IndustryVertical;
            Source                = e.Source                ?? Source;
            SourceDetail          = e.SourceDetail          ?? SourceDetail;
            TechStack             = e.TechStack             ?? TechStack;
            GooglePlacesID        = e.GooglePlacesID        ?? GooglePlacesID;
            GoogleRating          = e.GoogleRating          ?? GoogleRating;
            GoogleReviewCount     = e.GoogleReviewCount     ?? GoogleReviewCount;
            City                  = e.City                  ?? City;
            State                 = e.State                 ?? State;
            Address               = e.Address               ?? Address;
            LinkedInURL           = e.LinkedInURL           ?? LinkedInURL;
            HubSpotCompanyID      = e.HubSpotCompanyID      ?? HubSpotCompanyID;
            EmployeeCountEstimate = e.EmployeeCountEstimate ?? EmployeeCountEstimate;
        }

        public void Apply(AccountArchived e)
        {
            IsArchived = true;
        }

        /// <summary>
        /// Scores are bytes, so any value from 0 to 255 fits and no range check is made.
        /// </summary>
        public byte? WorkstreamScore { get; set; }
        public byte? B380Score { get; set; }
        public Recommendation? Recommendation { get; set; }
        public string? CampaignCode { get; set; }
        public string? LeadNotes { get; set; }

        /// <summary>
        /// No check that the account is archived; lead and campaign commands are accepted either
        /// way.
        /// </summary>
        public IEnumerable<DomainEvent> Handle(QualifyLead c)
        {
            yield return new LeadQualified
            {
                ID             = Guid.NewGuid(),
                AggregateID    = c.AggregateID,
                Created        = DateTime.UtcNow,
                CreatedBy      = c.CreatedBy,
                WorkstreamScore = c.WorkstreamScore,
                B380Score       = c.B380Score,
                Recommendation  = c.Recommendation
            };
        }

        public IEnumerable<DomainEvent> Handle(AssignCampaign c)
        {
            yield return new CampaignAssigned
            {
                ID           = Guid.NewGuid(),
                AggregateID  = c.AggregateID,
                Created      = DateTime.UtcNow,
                CreatedBy    = c.CreatedBy,
                CampaignCode = c.CampaignCode
            };
        }

        public IEnumerable<DomainEvent> Handle(SetLeadNotes c)
        {
            yield return new LeadNotesUpdated
            {
                ID          = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created     = DateTime.UtcNow,
                CreatedBy   = c.CreatedBy,
                LeadNotes   = c.LeadNotes
            };
        }

        /// <summary>
        /// A null in the event clears the earlier value, unlike details updates.
        /// </summary>
        public void Apply(LeadQualified e)
        {
            WorkstreamScore = e.WorkstreamScore;
            B380Score       = e.B380Score;
            Recommendation  = e.Recommendation;
        }

        public void Apply(CampaignAssigned e)
        {
            CampaignCode = e.CampaignCode;
        }

        public void Apply(LeadNotesUpdated e)
        {
            LeadNotes = e.LeadNotes;
        }
    }
}
