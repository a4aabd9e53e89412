/*
 * Keeps the per-tenant commitment read model in step with commitment events. Creation builds a
 * full row keyed by the aggregate ID and upserts it, so handling the same creation event twice
 * leaves a single row, and leaves what later events wrote to that row as it is. The fulfil,
 * cancel and deadline handlers load that row, change only their own fields plus UpdatedBy, and
 * write it back. They depend on the creation row already being there.
 */
using TELTATRO.CQRS.Core.ReadModel;
using TELTATRO.CRM.Core.Domain.Commitment.Events;
using TELTATRO.CRM.Core.Domain.Commitment.Model.CommitmentParts;
using TELTATRO.CRM.Core.Model;
using TELTATRO.Data.Core.Repositories;

namespace TELTATRO.CRM.Core.Domain.Commitment.ReadModel.WriterHandlers
{
    public class CommitmentWriteHandler :
        ISubscribeToAsync<CommitmentCreated>,
        ISubscribeToAsync<CommitmentFulfilled>,
        ISubscribeToAsync<CommitmentCancelled>,
        ISubscribeToAsync<CommitmentDeadlineUpdated>
    {
        private readonly IEntityRepositoryCache<TELTATRO.CRM.Core.Model.Commitment, Guid> _repositoryCache;

        public CommitmentWriteHandler(IEntityRepositoryCache<TELTATRO.CRM.Core.Model.Commitment, Guid> repositoryCache)
        {
            _repositoryCache = repositoryCache;
        }

        public async Task Apply(CommitmentCreated e, string tenantCode)
        {
            var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);
            // A row already written from this same event (same Created time) is not rebuilt.
            var existing = await repo.GetByID(e.AggregateID);
            if (existing != null && existing.DateCreated == e.Created)
                return;

            // Status is set to Active here rather than read from the event, matching the
            // aggregate. DateCreated takes the event's Created time, not the time this handler
            // runs.
            var entity = new TELTATRO.CRM.Core.Model.Commitment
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

            await repo.Upsert(entity);
        }

        public async Task Apply(CommitmentFulfilled e, string tenantCode)
        {
            var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);
            var entity = await repo.GetByID(e.AggregateID);
            // A missing row means the creation event has not been written for this ID. The method
            // then returns without writing anything or raising an error.
            if (entity == null)
                return;

            // The row's current status is not checked here; the aggregate has already required
            // Active before it emitted this event.
            entity.Status = CommitmentStatus.Fulfilled;
            entity.FulfilledAt = e.FulfilledAt;
            entity.FulfilledBy = e.FulfilledBy;
            entity.FulfillmentEvidence = e.FulfillmentEvidence;
            // UpdatedBy comes from the event's author, whereas FulfilledBy is the person named in
            // the command.
            entity.UpdatedBy = e.CreatedBy;

            await repo.Update(entity);
        }

        public async Task Apply(CommitmentCancelled e, string tenantCode)
        {
            var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);
            var entity = await repo.GetByID(e.AggregateID);
            if (entity == null)
                return;

            entity.Status = CommitmentStatus.Cancelled;
            entity.CancelledAt = e.CancelledAt;
            entity.CancelledBy = e.CancelledBy;
            entity.CancelledReason = e.Reason;
            entity.UpdatedBy = e.CreatedBy;

            await repo.Update(entity);
        }

        public async Task Apply(CommitmentDeadlineUpdated e, string tenantCode)
        {
            var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);
            var entity = await repo.GetByID(e.AggregateID);
            if (entity == null)
                return;

            // Only the new deadline is kept in the row; the old deadline carried by the event is
            // not stored.
            entity.DeadlineAt = e.NewDeadlineAt;
            entity.UpdatedBy = e.CreatedBy;

            await repo.Update(entity);
        }
    }
}
