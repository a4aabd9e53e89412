using TELTATRO.CQRS.Core.CQRS;
using TELTATRO.CQRS.Core.ReadModel;
using TELTATRO.CRM.Core.Domain.ActionQueue.Commands;
using TELTATRO.CRM.Core.Domain.Journey.Commands;
using TELTATRO.CRM.Core.Domain.Opportunity.Events;
using TELTATRO.CRM.Core.Domain.Opportunity.Model.OpportunityParts;
using TELTATRO.CRM.Core.Model;
using TELTATRO.Data.Core.Repositories;

namespace TELTATRO.CRM.Core.Domain.DisqualificationCascade
{
    /// <summary>
    /// Subscriber handler for OpportunityDisqualified events.
    /// Reacts when an opportunity is disqualified and cascades the action to related entities.
    /// 
    /// Cascade behaviour:
    /// - Pauses all active journey sequences linked to this opportunity that are not already paused
    /// - Cancels all pending queued actions linked to this opportunity
    /// This prevents stale actions from executing after disqualification.
    /// </summary>
    public class DisqualificationCascadeHandler : ISubscribeToAsync<OpportunityDisqualified>
    {
        private readonly ICommandSender _commandSender;
        private readonly IEntityRepositoryCache<SequenceInstance, System.Guid> _sequenceRepoCache;
        private readonly IEntityRepositoryCache<QueuedAction, System.Guid> _actionRepoCache;

        public DisqualificationCascadeHandler(
            ICommandSender commandSender,
            IEntityRepositoryCache<SequenceInstance, System.Guid> sequenceRepoCache,
            IEntityRepositoryCache<QueuedAction, System.Guid> actionRepoCache)
        {
            _commandSender = commandSender;
            _sequenceRepoCache = sequenceRepoCache;
            _actionRepoCache = actionRepoCache;
        }

        /// <summary>
        /// Whenever an opportunity is disqualified, cascade the action:
        /// 1. Pause all active journey sequences linked to this opportunity
        /// 2. Cancel all pending queued actions linked to this opportunity
        /// </summary>
        public async Task Apply(OpportunityDisqualified e, string tenantCode)
        {
            // Falls back to a fixed marker so the generated commands never carry an empty creator.
            var cascadeBy = string.IsNullOrEmpty(e.CreatedBy) ? "cascade" : e.CreatedBy;

            // 1. Pause all active, not yet paused sequences linked to this opportunity
            var sequenceRepo = await _sequenceRepoCache.GetRepositoryForTenant(tenantCode);
            // Loads every sequence for the tenant and filters in memory; cost grows with the
            // tenant's total sequences, not with those linked to this opportunity.
            var allSequences = await sequenceRepo.GetAll();
            var linkedSequences = allSequences
                .Where(s => s.OpportunityAggregateID == e.AggregateID
                         && s.IsActive
                         && s.StepStatus != "Paused")
                .ToList();

            // Commands are sent one by one; if one send throws, the remaining sequences and every
            // queued action stay untouched, and a retry resends only to items still matching the
            // filters.
            foreach (var sequence in linkedSequences)
            {
                await _commandSender.SendCommand(
                    new PauseSequence
                    {
                        ID = System.Guid.NewGuid(),
                        AggregateID = sequence._id,
                        CreatedBy = cascadeBy
                    }, tenantCode);
            }

            // 2. Cancel all pending queued actions linked to this opportunity
            var actionRepo = await _actionRepoCache.GetRepositoryForTenant(tenantCode);
            // Also a full-tenant load filtered in memory; only actions whose status is exactly
            // "Pending" are cancelled.
            var allActions = await actionRepo.GetAll();
            var linkedActions = allActions
                .Where(a => a.OpportunityAggregateID == e.AggregateID
                         && a.Status == "Pending")
                .ToList();

            // The same reason text is built once and shared by every cancelled action.
            var cascadeReason = $"Cascaded from opportunity disqualification: {DisqualificationReasonLabels.ToLabel(e.Reason)}";

            foreach (var action in linkedActions)
            {
                await _commandSender.SendCommand(
                    new CancelAction
                    {
                        ID = System.Guid.NewGuid(),
                        AggregateID = action._id,
                        CreatedBy = cascadeBy,
                        CancelledBy = cascadeBy,
                        Reason = cascadeReason
                    }, tenantCode);
            }
        }
    }
}
