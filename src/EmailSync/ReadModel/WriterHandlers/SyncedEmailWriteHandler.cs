/*
 * Keeps a per-tenant read-model row for each synced email, driven by three events. The creation
 * event builds the whole row, keyed by the aggregate ID, from the message fields on the event,
 * with status New and sort type None. A status event and an opportunity-link event each load that
 * row and change only their own group of fields, so sorting and linking can arrive in either order
 * without overwriting each other. Every write stamps DateUpdated with the event's Created time.
 */
using TELTATRO.CQRS.Core.ReadModel;
using TELTATRO.CRM.Core.Domain.EmailSync.Events;
using TELTATRO.CRM.Core.Model;
using TELTATRO.Data.Core.Repositories;

namespace TELTATRO.CRM.Core.Domain.EmailSync.ReadModel.WriterHandlers;

public class SyncedEmailWriteHandler :
    ISubscribeToAsync<SyncedEmailCreated>,
    ISubscribeToAsync<SyncedEmailStatusUpdated>,
    ISubscribeToAsync<EmailLinkedToOpportunity>
{
    private readonly IEntityRepositoryCache<SyncedEmail, Guid> _repositoryCache;

    public SyncedEmailWriteHandler(IEntityRepositoryCache<SyncedEmail, Guid> repositoryCache)
    {
        _repositoryCache = repositoryCache;
    }

    public async Task Apply(SyncedEmailCreated e, string tenantCode)
    {
        // The repository is looked up on each call by tenant code, so each tenant's events are
        // written to that tenant's repository.
        var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);

        var email = new SyncedEmail
        {
            _id = e.AggregateID,
            GraphMessageID = e.GraphMessageID,
            Subject = e.Subject,
            FromEmail = e.FromEmail,
            FromName = e.FromName,
            ToEmails = e.ToEmails,
            CcEmails = e.CcEmails,
            BodyPreview = e.BodyPreview,
            BodyHTML = e.BodyHTML,
            Direction = e.Direction.ToString(),
            ReceivedDateUTC = e.ReceivedDateUTC,
            ConversationID = e.ConversationID,
            WebLink = e.WebLink,
            HasAttachments = e.HasAttachments,
            MatchedContactID = e.MatchedContactID,
            MatchedOrgCode = e.MatchedOrgCode,
            Status = "New",
            SortedAs = "None",
            CreatedBy = e.CreatedBy,
            DateCreated = e.Created,
            DateUpdated = e.Created
        };

        await repo.Upsert(email);
    }

    public async Task Apply(SyncedEmailStatusUpdated e, string tenantCode)
    {
        var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);
        var email = await repo.GetByID(e.AggregateID);
        // If no row is found the event is dropped, so the creation event must be handled before
        // any status or link event for the same email.
        if (email is null) return;

        email.Status = e.Status.ToString();
        email.SortedAs = e.SortedAs.ToString();
        email.SortedEntityID = e.SortedEntityID;
        email.ProcessingNotes = e.ProcessingNotes;
        email.ProposedActions = e.ProposedActions;
        email.Confidence = e.Confidence;
        email.DateUpdated = e.Created;

        await repo.Update(email);
    }

    /// <summary>
    /// The link fields are kept apart from the sorting fields: the link's own confidence goes to
    /// LinkConfidence and leaves the sorting Confidence alone.
    /// </summary>
    public async Task Apply(EmailLinkedToOpportunity e, string tenantCode)
    {
        var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);
        var email = await repo.GetByID(e.AggregateID);
        if (email is null) return;

        email.LinkedOpportunityID = e.OpportunityAggregateID;
        email.LinkedAt = e.LinkedAt;
        email.LinkConfidence = e.Confidence;
        email.LinkSource = e.LinkSource;
        email.LinkReason = e.LinkReason;
        email.DateUpdated = e.Created;

        await repo.Update(email);
    }
}
