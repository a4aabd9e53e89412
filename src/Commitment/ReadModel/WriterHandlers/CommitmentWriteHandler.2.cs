using TELTATRO.CQRS.Core.CQRS;
using TELTATRO.CQRS.Core.ReadModel;
using TELTATRO.CRM.Core.Domain.Commitment.Events;
using TELTATRO.CRM.Core.Domain.Commitment.Model.CommitmentParts;
using TELTATRO.CRM.Core.Model;
using TELTATRO.Data.Core.Repositories;

namespace TELTATRO.CRM.Core.Domain.Commitment.ReadModel.WriterHandlers
{
    /// <summary>
    /// Subscriber handler that maintains the Commitment read model.
    /// Subscribes to CommitmentCreated / CommitmentFulfilled / CommitmentCancelled /
    /// CommitmentDeadlineUpdated and upserts / updates the read-model row.
    /// </summary>
    public class CommitmentWriteHandler :
        ISubscribeToAsync<CommitmentCreated>,
        ISubscribeToAsync<CommitmentFulfilled>,
        ISubscribeToAsync<CommitmentCancelled>,
        ISubscribeToAsync<CommitmentDeadlineUpdated>
    {
        private readonly IEntityRepositoryCache<TELTATRO.CRM.Core.Model.Commitment, System.Guid> _repositoryCache;

        public CommitmentWriteHandler(IEntityRepositoryCache<TELTATRO.CRM.Core.Model.Commitment, System.Guid> repositoryCache)
        {
            _repositoryCache = repositoryCache;
        }

        /// <summary>
        /// Upsert rather than insert, so replaying the creation event rewrites the row instead of
        /// failing; any fulfil or cancel fields already on the row are overwritten back to Active.
        /// </summary>
        public async Task Apply(CommitmentCreated e, string tenantCode)
        {
            var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);
            var item = new TELTATRO.CRM.Core.Model.Commitment
            {
                _id = e.AggregateID,
                OpportunityAggregateID = e.OpportunityAggregateID,
                CompanyAggregateID = e.CompanyAggregateID,
                CompanyCode = e.CompanyCode,
                ContactID = e.ContactID,
                ContactName = e.ContactName,
                ContactEmail = e.ContactEmail,
                Description = e.Description,
                DeadlineAt = e.DeadlineAt,
                Status = CommitmentStatus.Active,
                SourceEmailID = e.SourceEmailID,
                SourceEmailSubject = e.SourceEmailSubject,
                ExtractedText = e.ExtractedText,
                ExtractionConfidence = e.ExtractionConfidence,
                DateCreated = e.Created
            };
            await repo.Upsert(item);
        }

        public async Task Apply(CommitmentFulfilled e, string tenantCode)
        {
            var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);
            var item = await repo.GetByID(e.AggregateID);
            // A missing row, for example when this event arrives before the creation event, is
            // silently ignored, and the change is lost for the read model.
            if (item == null) return;

            item.Status = CommitmentStatus.Fulfilled;
            item.FulfilledAt = e.FulfilledAt;
            item.FulfilledBy = e.FulfilledBy;
            item.FulfillmentEvidence = e.FulfillmentEvidence;
            item.UpdatedBy = e.CreatedBy;
            await repo.Update(item);
        }

        public async Task Apply(CommitmentCancelled e, string tenantCode)
        {
            var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);
            var item = await repo.GetByID(e.AggregateID);
            if (item == null) return;

            item.Status = CommitmentStatus.Cancelled;
            item.CancelledAt = e.CancelledAt;
            item.CancelledBy = e.CancelledBy;
            item.CancelledReason = e.Reason;
            item.UpdatedBy = e.CreatedBy;
            await repo.Update(item);
        }

        public async Task Apply(CommitmentDeadlineUpdated e, string tenantCode)
        {
            var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);
            var item = await repo.GetByID(e.AggregateID);
            if (item == null) return;

            item.DeadlineAt = e.NewDeadlineAt;
            item.UpdatedBy = e.CreatedBy;
            await repo.Update(item);
        }
    }
}
