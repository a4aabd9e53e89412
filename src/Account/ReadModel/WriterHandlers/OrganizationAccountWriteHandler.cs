/*
 * Projects account domain events onto the per-tenant OrganizationAccount read model. Each Apply
 * fetches the tenant's repository from the cache. Creation upserts a new row. Every other event
 * loads the row by aggregate ID, changes the relevant fields and writes the row back. A row absent
 * at load time is skipped without error, so an event handled before its account's creation changes
 * nothing. Enums are stored as strings via ToString, and most updates stamp DateUpdated and
 * UpdatedBy from the event.
 */
using TELTATRO.CQRS.Core.EventStore;
using TELTATRO.CQRS.Core.ReadModel;
using TELTATRO.CRM.Core.Domain.Account.Events;
using TELTATRO.CRM.Core.Model;
using TELTATRO.CRM.Core.Model.OrganizationAccountParts;
using TELTATRO.Data.Core.Repositories;

namespace TELTATRO.CRM.Core.Domain.Account.ReadModel.WriterHandlers;

/// <summary>
/// The tenant code passed with each event chooses which tenant's repository is read and written.
/// </summary>
public class OrganizationAccountWriteHandler(
        IEntityRepositoryCache<OrganizationAccount, Guid> repositoryCacheOrganizationAccount,
        IEventStore eventStore
    )
    : ISubscribeToAsync<NewOrganizationAccountCreated>,
        ISubscribeToAsync<PrimaryContactCreated>,
        ISubscribeToAsync<AccountDetailsUpdated>,
        ISubscribeToAsync<AccountArchived>,
        ISubscribeToAsync<LeadQualified>,
        ISubscribeToAsync<CampaignAssigned>,
        ISubscribeToAsync<LeadNotesUpdated>,
        ISubscribeToAsync<AccountReclassified>,
        ISubscribeToAsync<AccountContactsLinked>
{
    /// <summary>
    /// Upserts rather than inserts, so handling the same creation event twice overwrites the row
    /// instead of adding another. DateUpdated and UpdatedBy start as the creation time and creator.
    /// </summary>
    public async Task Apply(NewOrganizationAccountCreated e, string tenantCode)
    {
        var repository = await repositoryCacheOrganizationAccount.GetRepositoryForTenant(tenantCode);

        var entity = new OrganizationAccount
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
            Group = e.Group
        };

        await repository.Upsert(entity);
    }

    /// <summary>
    /// Stores the new contact's _id as the primary contact, creating the AccountLinkedContacts
    /// holder when the row has none. Other roles and the row's update stamps are left unchanged.
    /// </summary>
    public async Task Apply(PrimaryContactCreated e, string tenantCode)
    {
        var repository = await repositoryCacheOrganizationAccount.GetRepositoryForTenant(tenantCode);

        var entity = await repository.GetByID(e.AggregateID);
        if (entity != null)
        {
            entity.AccountLinkedContacts ??= new AccountLinkedContacts();
            entity.AccountLinkedContacts.PrimaryContactID = e.Contact._id;

            await repository.Update(entity);
        }
    }

    /// <summary>
    /// Uses the same null-keeps-current merge as the aggregate, plus the organisation code, name,
    /// phone and website, which this row holds. For example, an event with only OrgPhone set
    /// changes just OrgPhone and the update stamps.
    /// </summary>
    public async Task Apply(AccountDetailsUpdated e, string tenantCode)
    {
        var repository = await repositoryCacheOrganizationAccount.GetRepositoryForTenant(tenantCode);

        var entity = await repository.GetByID(e.AggregateID);
        if (entity is not null)
        {
            entity.OrgCode = e.OrgCode ?? entity.OrgCode;
            entity.IndustryVertical = e.IndustryVertical ?? entity.IndustryVertical;
            entity.Source = e.Source ?? entity.Source;
            entity.SourceDetail = e.SourceDetail ?? entity.SourceDetail;
            entity.TechStack = e.TechStack ?? entity.TechStack;
            entity.GooglePlacesID = e.GooglePlacesID ?? entity.GooglePlacesID;
            entity.GoogleRating = e.GoogleRating ?? entity.GoogleRating;
            entity.GoogleReviewCount = e.GoogleReviewCount ?? entity.GoogleReviewCount;
            entity.OrgName = e.OrgName ?? entity.OrgName;
            entity.OrgPhone = e.OrgPhone ?? entity.OrgPhone;
            entity.OrgWebsite = e.OrgWebsite ?? entity.OrgWebsite;
            entity.City = e.City ?? entity.City;
            entity.State = e.State ?? entity.State;
            entity.Address = e.Address ?? entity.Address;
            entity.LinkedInURL = e.LinkedInURL ?? entity.LinkedInURL;
            entity.HubSpotCompanyID = e.HubSpotCompanyID ?? entity.HubSpotCompanyID;
            entity.EmployeeCountEstimate = e.EmployeeCountEstimate ?? entity.EmployeeCountEstimate;
            entity.DateUpdated = e.Created;
            entity.UpdatedBy = e.CreatedBy;

            await repository.Update(entity);
        }
    }

    /// <summary>
    /// A repeated event rewrites the same flag and only refreshes the stamps.
    /// </summary>
    public async Task Apply(AccountArchived e, string tenantCode)
    {
        var repository = await repositoryCacheOrganizationAccount.GetRepositoryForTenant(tenantCode);

        var entity = await repository.GetByID(e.AggregateID);
        if (entity is not null)
        {
            entity.IsArchived = true;
            entity.DateUpdated = e.Created;
            entity.UpdatedBy = e.CreatedBy;

            await repository.Update(entity);
        }
    }

    /// <summary>
    /// Assigns without merging because the event already holds merged values. A null Recommendation
    /// stays null instead of becoming a string.
    /// </summary>
    public async Task Apply(LeadQualified e, string tenantCode)
    {
        var repository = await repositoryCacheOrganizationAccount.GetRepositoryForTenant(tenantCode);

        var entity = await repository.GetByID(e.AggregateID);
        if (entity is not null)
        {
            entity.WorkstreamScore = e.WorkstreamScore;
            entity.B380Score = e.B380Score;
            entity.Recommendation = e.Recommendation?.ToString();
            entity.DateUpdated = e.Created;
            entity.UpdatedBy = e.CreatedBy;

            await repository.Update(entity);
        }
    }

    /// <summary>
    /// Assigns as given, so a null event code clears the stored campaign.
    /// </summary>
    public async Task Apply(CampaignAssigned e, string tenantCode)
    {
        var repository = await repositoryCacheOrganizationAccount.GetRepositoryForTenant(tenantCode);

        var entity = await repository.GetByID(e.AggregateID);
        if (entity is not null)
        {
            entity.CampaignCode = e.CampaignCode;
            entity.DateUpdated = e.Created;
            entity.UpdatedBy = e.CreatedBy;

            await repository.Update(entity);
        }
    }

    public async Task Apply(LeadNotesUpdated e, string tenantCode)
    {
        var repository = await repositoryCacheOrganizationAccount.GetRepositoryForTenant(tenantCode);

        var entity = await repository.GetByID(e.AggregateID);
        if (entity is not null)
        {
            entity.LeadNotes = e.LeadNotes;
            entity.DateUpdated = e.Created;
            entity.UpdatedBy = e.CreatedBy;

            await repository.Update(entity);
        }
    }

    /// <summary>
    /// Urgency uses ?. so an absent urgency is stored as null, not as text. Group is copied as the
    /// aggregate's handler already trimmed or kept it.
    /// </summary>
    public async Task Apply(AccountReclassified e, string tenantCode)
    {
        var repository = await repositoryCacheOrganizationAccount.GetRepositoryForTenant(tenantCode);

        var entity = await repository.GetByID(e.AggregateID);
        if (entity is null)
        {
            return;
        }

        entity.AccountStatus = e.AccountStatus.ToString();
        entity.AccountUrgency = e.AccountUrgency?.ToString();
        entity.Group = e.Group;
        entity.DateUpdated = e.Created;
        entity.UpdatedBy = e.CreatedBy;

        await repository.Update(entity);
    }

    /// <summary>
    /// Merges each role like the aggregate: a null ID keeps the stored link. The holder is created
    /// on first use, and a role never supplied stays null in it.
    /// </summary>
    public async Task Apply(AccountContactsLinked e, string tenantCode)
    {
        var repository = await repositoryCacheOrganizationAccount.GetRepositoryForTenant(tenantCode);

        var entity = await repository.GetByID(e.AggregateID);
        if (entity is null)
        {
            return;
        }

        entity.AccountLinkedContacts ??= new AccountLinkedContacts();
        entity.AccountLinkedContacts.PrimaryContactID =
            e.PrimaryContactID ?? entity.AccountLinkedContacts.PrimaryContactID;
        entity.AccountLinkedContacts.BillingContactID =
            e.BillingContactID ?? entity.AccountLinkedContacts.BillingContactID;
        entity.AccountLinkedContacts.TechnicalPrimaryContactID =
            e.TechnicalPrimaryContactID ?? entity.AccountLinkedContacts.TechnicalPrimaryContactID;
        entity.DateUpdated = e.Created;
        entity.UpdatedBy = e.CreatedBy;

        await repository.Update(entity);
    }
}
