/*
 * Keeps one per-tenant QueuedAction read-model row for each action aggregate, keyed by the
 * aggregate ID, in step with the action's lifecycle events. ActionQueued creates the row through
 * an upsert with status "Pending". Every later event loads that row by ID, sets Status plus the
 * matching timestamp and actor fields, and writes it back with Update. An event whose row is
 * missing is ignored, so a row changes only after its ActionQueued has been applied.
 */
using TELTATRO.CQRS.Core.ReadModel;
using TELTATRO.CRM.Core.Domain.ActionQueue.Events;
using TELTATRO.CRM.Core.Model;
using TELTATRO.Data.Core.Repositories;

namespace TELTATRO.CRM.Core.Domain.ActionQueue.ReadModel.WriterHandlers
{
	public class QueuedActionWriteHandler :
		ISubscribeToAsync<ActionQueued>,
		ISubscribeToAsync<ActionApproved>,
		ISubscribeToAsync<ActionRejected>,
		ISubscribeToAsync<ActionExecuted>,
		ISubscribeToAsync<ActionReopened>,
		ISubscribeToAsync<ActionCancelled>
	{
		/// <summary>
		/// Gives each Apply the repository for the event's tenant, fetched again on every call
		/// before any read or write.
		/// </summary>
		private readonly IEntityRepositoryCache<QueuedAction, Guid> _repositoryCache;

		public QueuedActionWriteHandler(IEntityRepositoryCache<QueuedAction, Guid> repositoryCache)
		{ _repositoryCache = repositoryCache; }

		public async Task Apply(ActionQueued e, string tenantCode)
		{
			var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);

			// ActionType and Priority are stored as their ToString() names, and Status starts as
			// "Pending", the same value ActionReopened restores.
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

			await repo.Upsert(action, false);
		}

		public async Task Apply(ActionApproved e, string tenantCode)
		{
			var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);
			var existing = await repo.GetByID(e.AggregateID);

			// A missing row ends the call quietly, so an approval applied before its ActionQueued
			// leaves no trace in this read model.
			if (existing == null) { return; }

			existing.Status = "Approved";
			existing.DecidedAt = e.DecidedAt;
			existing.DecidedBy = e.DecidedBy;
			// UpdatedBy comes from the event's CreatedBy, while DecidedBy comes from the event's
			// own DecidedBy field, so the two can differ.
			existing.UpdatedBy = e.CreatedBy;

			// The payload is replaced only when the approval carries a modified one; a null
			// ModifiedPayload keeps the queued payload.
			if (e.ModifiedPayload != null)
			{ existing.Payload = e.ModifiedPayload; }

			await repo.Update(existing);
		}

		public async Task Apply(ActionRejected e, string tenantCode)
		{
			var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);
			var existing = await repo.GetByID(e.AggregateID);

			if (existing == null) { return; }

			existing.Status = "Rejected";
			existing.DecidedAt = e.DecidedAt;
			existing.DecidedBy = e.DecidedBy;
			existing.UpdatedBy = e.CreatedBy;

			await repo.Update(existing);
		}

		public async Task Apply(ActionExecuted e, string tenantCode)
		{
			var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);
			var existing = await repo.GetByID(e.AggregateID);

			if (existing == null) { return; }

			existing.Status = "Executed";
			existing.ExecutedAt = e.ExecutedAt;
			existing.UpdatedBy = e.CreatedBy;

			await repo.Update(existing);
		}

		public async Task Apply(ActionReopened e, string tenantCode)
		{
			var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);
			var existing = await repo.GetByID(e.AggregateID);

			if (existing == null) { return; }

			// Reopening clears the decision and execution fields but leaves Payload alone,
			// including any ModifiedPayload stored by an earlier approval.
			existing.Status = "Pending";
			existing.DecidedAt = null;
			existing.DecidedBy = null;
			existing.ExecutedAt = null;
			existing.UpdatedBy = e.ReopenedBy;

			await repo.Update(existing);
		}

		public async Task Apply(ActionCancelled e, string tenantCode)
		{
			var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);
			var existing = await repo.GetByID(e.AggregateID);

			if (existing == null) { return; }

			existing.Status = "Cancelled";
			// Cancellation reuses the decision fields, so DecidedAt and DecidedBy hold when and by
			// whom the action was cancelled.
			existing.DecidedAt = e.CancelledAt;
			existing.DecidedBy = e.CancelledBy;
			existing.UpdatedBy = e.CreatedBy;

			await repo.Update(existing);
		}
	}
}
