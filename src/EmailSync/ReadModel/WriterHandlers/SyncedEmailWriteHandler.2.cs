using TELTATRO.CQRS.Core.ReadModel;
using TELTATRO.CRM.Core.Domain.EmailSync.Events;
using TELTATRO.CRM.Core.Model;
using TELTATRO.Data.Core.Repositories;

#pragma warning disable CS1591
namespace TELTATRO.CRM.Core.Domain.EmailSync.ReadModel.WriterHandlers
{
    /// <summary>
    /// Read model writer for events relating to SyncedEmail records.
    /// </summary>
    public class SyncedEmailWriteHandler :
        ISubscribeToAsync<SyncedEmailCreated>,
        ISubscribeToAsync<SyncedEmailStatusUpdated>,
        ISubscribeToAsync<EmailLinkedToOpportunity>
    {
        /// <summary>
        /// Resolves the repository per tenant for each event, following the same pattern as the
        /// inbox writer.
        /// </summary>
        private readonly IEntityRepositoryCache<SyncedEmail, Guid> _repositoryCache;

        public SyncedEmailWriteHandler(
            IEntityRepositoryCache<SyncedEmail, Guid> repositoryCache)
        {
            _repositoryCache = repositoryCache;
        }

        /// <summary>
        /// Creates the record with Status "New" and SortedAs "None". Upsert makes a replay reset
        /// any sorting and linking fields that were set later.
        /// </summary>
        public async Task Apply(SyncedEmailCreated e, string tenantCode)
        {
            var repo = await _repositoryCache
                .GetRepositoryForTenant(tenantCode);

            var syncedEmail = new SyncedEmail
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

            await repo.Upsert(syncedEmail);
        }

        /// <summary>
        /// A missing record causes a silent return. ConversationHistory is not copied for emails,
        /// unlike inbox items.
        /// </summary>
        public async Task Apply(SyncedEmailStatusUpdated e, string tenantCode)
        {
            var repo = await _repositoryCache
                .GetRepositoryForTenant(tenantCode);
            var syncedEmail = await repo.GetByID(e.AggregateID);

            if (syncedEmail is null)
            {
                return;
            }

            syncedEmail.Status = e.Status.ToString();
            syncedEmail.SortedAs = e.SortedAs.ToString();
            syncedEmail.SortedEntityID = e.SortedEntityID;
            syncedEmail.ProcessingNotes = e.ProcessingNotes;
            syncedEmail.ProposedActions = e.ProposedActions;
            syncedEmail.Confidence = e.Confidence;
            syncedEmail.DateUpdated = e.Created;

            await repo.Update(syncedEmail);
        }

        /// <summary>
        /// Writes only the link fields and leaves status and sorting fields untouched.
        /// </summary>
        public async Task Apply(EmailLinkedToOpportunity e, string tenantCode)
        {
            var repo = await _repositoryCache
                .GetRepositoryForTenant(tenantCode);
            var syncedEmail = await repo.GetByID(e.AggregateID);

            if (syncedEmail is null)
            {
                return;
            }

            syncedEmail.LinkedOpportunityID = e.OpportunityAggregateID;
            syncedEmail.LinkedAt = e.LinkedAt;
            syncedEmail.LinkConfidence = e.Confidence;
            syncedEmail.LinkSource = e.LinkSource;
            syncedEmail.LinkReason = e.LinkReason;
            // The event time, not LinkedAt, drives DateUpdated.
            syncedEmail.DateUpdated = e.Created;

            await repo.Update(syncedEmail);
        }
    }
}
#pragma warning restore CS1591
