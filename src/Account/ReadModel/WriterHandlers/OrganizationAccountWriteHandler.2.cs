using TELTATRO.CQRS.Core.ReadModel;
using TELTATRO.Data.Core.Repositories;
using TELTATRO.CRM.Core.Domain.Account.Events;
using TELTATRO.CRM.Core.Model;
using TELTATRO.CQRS.Core.EventStore;

namespace TELTATRO.CRM.Core.Domain.Account.ReadModel.WriterHandlers
{
    /// <summary>
    /// Keeps the per-tenant stored account list in step with account events. Each handler fetches
    /// the tenant's repository first, so one handler instance serves every tenant.
    /// </summary>
    public class OrganizationAccountWriteHandler(
        IEntityRepositoryCache<OrganizationAccount, Guid> repositoryCacheOrganizationAccount,
        IEventStore eventStore
        ) :
        ISubscribeToAsync<NewOrganizationAccountCreated>,
        ISubscribeToAsync<PrimaryContactCreated>,
        ISubscribeToAsync<AccountDetailsUpdated>,
        ISubscribeToAsync<AccountArchived>,
        ISubscribeToAsync<LeadQualified>,
        ISubscribeToAsync<CampaignAssigned>,
        ISubscribeToAsync<LeadNotesUpdated>
    {
        private readonly IEntityRepositoryCache<OrganizationAccount, Guid> _repositoryCacheOrganizationAccount = repositoryCacheOrganizationAccount;
        private readonly IEventStore _eventStore = eventStore;

        /// <summary>
        /// Creation is the only handler that upserts. Replaying the same event overwrites the row
        /// rather than adding a second one.
        /// </summary>
        public async Task Apply(NewOrganizationAccountCreated e, string tenantCode)
        {
            var repository = await _repositoryCacheOrganizationAccount.GetRepositoryForTenant(tenantCode);
            var item = new OrganizationAccount()
            {
                _id = e.AggregateID,
                DateCreated = e.Created,
                DateUpdated = e.Created,
                UpdatedBy = e.CreatedBy,
                OrgCode = e.OrgCode,
                OrgName = e.OrgName,
                OrgPhone = e.OrgPhone,
                OrgWebsite = e.OrgWebsite,
                AccountStatus = e.AccountStatus.ToString(),
                AccountUrgency = e.AccountUrgency.ToString(),
                Group = e.Group,
            };
            await repository.Upsert(item);
        }

        /// <summary>
        /// Runs only when the create command carried a primary contact. If the account row is not
        /// there yet, the event is dropped without a retry.
        /// </summary>
        public async Task Apply(PrimaryContactCreated e, string tenantCode)
        {
            var repository = await _repositoryCacheOrganizationAccount.GetRepositoryForTenant(tenantCode);
            var item = await repository.GetByID(e.AggregateID);
            if (item != null)
            {
                // The linked-contacts part may be absent on rows written by creation, so it is
                // built on first use.
                item.AccountLinkedContacts ??= new OrganizationAccountParts.AccountLinkedContacts();
                item.AccountLinkedContacts.PrimaryContactID = e.Contact._id;
                await repository.Update(item);
            }
        }

        /// <summary>
        /// A null field in the event means "leave unchanged", so no field can be cleared back to
        /// null through this event.
        /// </summary>
        public async Task Apply(AccountDetailsUpdated e, string tenantCode)
        {
            var repository = await _repositoryCacheOrganizationAccount.GetRepositoryForTenant(tenantCode);
            var item = await repository.GetByID(e.AggregateID);
            if (item != null)
            {
                // Unlike the aggregate's own Apply, this also copies OrgCode, OrgName, OrgPhone
                // and OrgWebsite.
                item.OrgCode                = e.OrgCode                ?? item.OrgCode;
                item.IndustryVertical       = e.IndustryVertical       ?? item.IndustryVertical;
                item.Source                 = e.Source                 ?? item.Source;
                item.SourceDetail           = e.SourceDetail           ?? item.SourceDetail;
                item.TechStack              = e.TechStack              ?? item.TechStack;
                item.GooglePlacesID         = e.GooglePlacesID         ?? item.GooglePlacesID;
                item.GoogleRating           = e.GoogleRating           ?? item.GoogleRating;
                item.GoogleReviewCount      = e.GoogleReviewCount      ?? item.GoogleReviewCount;
                item.OrgName                = e.OrgName                ?? item.OrgName;
                item.OrgPhone               = e.OrgPhone               ?? item.OrgPhone;
                item.OrgWebsite             = e.OrgWebsite             ?? item.OrgWebsite;
                item.City                   = e.City                   ?? item.City;
                item.State                  = e.State                  ?? item.State;
                item.Address                = e.Address                ?? item.Address;
                item.LinkedInURL            = e.LinkedInURL            ?? item.LinkedInURL;
                item.HubSpotCompanyID       = e.HubSpotCompanyID       ?? item.HubSpotCompanyID;
                item.EmployeeCountEstimate  = e.EmployeeCountEstimate  ?? item.EmployeeCountEstimate;
                item.DateUpdated            = e.Created;
                item.UpdatedBy              = e.CreatedBy;
                await repository.Update(item);
            }
        }

        /// <summary>
        /// Archiving only sets a flag and the row stays in the list. Readers must filter on
        /// IsArchived.
        /// </summary>
        public async Task Apply(AccountArchived e, string tenantCode)
        {
            var repository = await _repositoryCacheOrganizationAccount.GetRepositoryForTenant(tenantCode);
            var item = await repository.GetByID(e.AggregateID);
            if (item != null)
            {
                item.IsArchived  = true;
                item.DateUpdated = e.Created;
                item.UpdatedBy   = e.CreatedBy;
                await repository.Update(item);
            }
        }

        /// <summary>
        /// Scores and recommendation are overwritten as given, so nulls here do clear earlier
        /// values.
        /// </summary>
        public async Task Apply(LeadQualified e, string tenantCode)
        {
            var repository = await _repositoryCacheOrganizationAccount.GetRepositoryForTenant(tenantCode);
            var item = await repository.GetByID(e.AggregateID);
            if (item != null)
            {
                item.WorkstreamScore = e.WorkstreamScore;
                item.B380Score       = e.B380Score;
                // The nullable enum is stored as its name, or as null when no recommendation is
                // given.
                item.Recommendation  = e.Recommendation?.ToString();
                item.DateUpdated     = e.Created;
                item.UpdatedBy       = e.CreatedBy;
                await repository.Update(item);
            }
        }

        public async Task Apply(CampaignAssigned e, string tenantCode)
        {
            var repository = await _repositoryCacheOrganizationAccount.GetRepositoryForTenant(tenantCode);
            var item = await repository.GetByID(e.AggregateID);
            if (item != null)
            {
                item.CampaignCode = e.CampaignCode;
                item.DateUpdated  = e.Created;
                item.UpdatedBy    = e.CreatedBy;
                await repository.Update(item);
            }
        }

        public async Task Apply(LeadNotesUpdated e, string tenantCode)
        {
            var repository = await _repositoryCacheOrganizationAccount.GetRepositoryForTenant(tenantCode);
            var item = await repository.GetByID(e.AggregateID);
            if (item != null)
            {
                item.LeadNotes  = e.LeadNotes;
                item.DateUpdated = e.Created;
                item.UpdatedBy   = e.CreatedBy;
                await repository.Update(item);
            }
        }
    }
}
