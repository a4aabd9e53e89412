using System;
using System.Threading.Tasks;
using TELTATRO.CQRS.Core.ReadModel;
using TELTATRO.CRM.Core.Domain.ActionQueue.Events;
using TELTATRO.CRM.Core.Model;
using TELTATRO.Data.Core.Repositories;

namespace TELTATRO.CRM.Core.Domain.ActionQueue.ReadModel.WriterHandlers
{
    /// <summary>
    /// Handles write-side projections for QueuedAction domain events
    /// </summary>
    public class QueuedActionWriteHandler :
        ISubscribeToAsync<ActionQueued>,
        ISubscribeToAsync<ActionApproved>,
        ISubscribeToAsync<ActionRejected>,
        ISubscribeToAsync<ActionExecuted>,
        ISubscribeToAsync<ActionReopened>,
        ISubscribeToAsync<ActionCancelled>
    {
        /// <summary>
        /// One repository per tenant is resolved on each event, so a handler never writes to a
        /// table other than the one for the tenant code passed in.
        /// </summary>
        private readonly IEntityRepositoryCache<QueuedAction, Guid> _repositoryCache;

        public QueuedActionWriteHandler(IEntityRepositoryCache<QueuedAction, Guid> repositoryCache)
        {
            _repositoryCache = repositoryCache;
        }

        /// <summary>
        /// Provides a projection of event data just before the entity is persisted to database - for creation of read-model entity
        /// </summary>
        public async Task Apply(ActionQueued e, String tenantCode)
        {
            // Upsert rather than create, so replaying the same ActionQueued event overwrites the
            // row instead of adding a second one.
            var repository = await _repositoryCache.GetRepositoryForTenant(tenantCode);

            var action = new QueuedAction
            {
                _id = e.AggregateID,
                OpportunityAggregateID = e.OpportunityAggregateID,
                ContactID = e.ContactID,
                ActionType = e.ActionType.ToString(),
                Priority = e.Priority.ToString(),
                Status = "Pending",
                Payload = e.Payload,
                AgentReasoning = e.AgentReasoning,
                SequenceStepID = e.SequenceStepID,
                AutoExecute = e.AutoExecute,
                DateCreated = e.Created,
                Title = e.Title,
                Score = e.Score,
                CompanyAggregateID = e.CompanyAggregateID,
                CompanyCode = e.CompanyCode
            };

            await repository.Upsert(action);
        }

        /// <summary>
        /// Provides a projection of event data just before the entity is persisted to database - for approving an action
        /// </summary>
        public async Task Apply(ActionApproved e, String tenantCode)
        {
            var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);
            var action = await repo.GetByID(e.AggregateID);
            // An update for an action whose row was never projected is dropped silently; it is not
            // created here.
            if (action == null) return;

            action.Status = "Approved";
            action.DecidedAt = e.DecidedAt;
            action.DecidedBy = e.DecidedBy;
            // UpdatedBy records who raised the event, which can differ from DecidedBy, the user
            // named in the command.
            action.UpdatedBy = e.CreatedBy;

            // If Abby modified the payload, use that (it's what gets executed)
            if (e.ModifiedPayload != null)
                action.Payload = e.ModifiedPayload;

            await repo.Update(action);
        }

        /// <summary>
        /// Provides a projection of event data for rejecting an action
        /// </summary>
        public async Task Apply(ActionRejected e, String tenantCode)
        {
            var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);
            var action = await repo.GetByID(e.AggregateID);
            // Same rule as approval: a missing row means the rejection is skipped, not retried.
            if (action == null) return;

            action.Status = "Rejected";
            action.DecidedAt = e.DecidedAt;
            action.DecidedBy = e.DecidedBy;
            action.UpdatedBy = e.CreatedBy;

            await repo.Update(action);
        }

        /// <summary>
        /// Provides a projection of event data for marking an action as executed
        /// </summary>
        public async Task Apply(ActionExecuted e, String tenantCode)
        {
            var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);
            var action = await repo.GetByID(e.AggregateID);
            // ExecutedAt is set here, but DecidedAt and DecidedBy keep the values from the earlier
            // approval.
            if (action == null) return;

            action.Status = "Executed";
            action.ExecutedAt = e.ExecutedAt;
            action.UpdatedBy = e.CreatedBy;

            await repo.Update(action);
        }

        /// <summary>
        /// Reopens an action (rejected/cancelled → pending)
        /// </summary>
        public async Task Apply(ActionReopened e, String tenantCode)
        {
            var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);
            var action = await repo.GetByID(e.AggregateID);
            if (action == null) return;

            action.Status = "Pending";
            // Clearing the decision and execution fields makes a reopened row look like a freshly
            // queued one, apart from UpdatedBy.
            action.DecidedAt = null;
            action.DecidedBy = null;
            action.ExecutedAt = null;
            action.UpdatedBy = e.ReopenedBy;

            await repo.Update(action);
        }

        /// <summary>
        /// Provides a projection of event data for cancelling an action
        /// </summary>
        public async Task Apply(ActionCancelled e, String tenantCode)
        {
            var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);
            var action = await repo.GetByID(e.AggregateID);
            if (action == null) return;

            action.Status = "Cancelled";
            // Cancellation reuses the DecidedAt and DecidedBy columns, so those columns mean "last
            // decision" whatever the outcome.
            action.DecidedAt = e.CancelledAt;
            action.DecidedBy = e.CancelledBy;
            action.UpdatedBy = e.CreatedBy;

            await repo.Update(action);
        }
    }
}
