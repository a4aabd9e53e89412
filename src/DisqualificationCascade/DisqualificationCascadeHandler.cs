/*
 * Reacts to a deal's disqualification by pausing the deal's running follow-up sequences and then
 * cancelling its pending queued actions, sending one command per item. Both steps read the
 * tenant's full read-model list and filter it in memory by the deal's aggregate ID. Each command
 * is awaited before the next one is sent. The pause step always finishes before the cancel step
 * begins, and an exception from any send ends the method, so the items after it are not reached.
 */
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
    public class DisqualificationCascadeHandler : ISubscribeToAsync<OpportunityDisqualified>
    {
        private readonly ICommandSender _commandSender;
        private readonly IEntityRepositoryCache<SequenceInstance, Guid> _sequenceRepoCache;
        private readonly IEntityRepositoryCache<QueuedAction, Guid> _actionRepoCache;

        public DisqualificationCascadeHandler(
            ICommandSender commandSender,
            IEntityRepositoryCache<SequenceInstance, Guid> sequenceRepoCache,
            IEntityRepositoryCache<QueuedAction, Guid> actionRepoCache)
        {
            _commandSender = commandSender;
            _sequenceRepoCache = sequenceRepoCache;
            _actionRepoCache = actionRepoCache;
        }

        public async Task Apply(OpportunityDisqualified e, string tenantCode)
        {
            // Commands need an author. When the event has none (null or empty), the literal
            // "cascade" is used for both CreatedBy and CancelledBy.
            var cascadeBy = string.IsNullOrEmpty(e.CreatedBy) ? "cascade" : e.CreatedBy;

            // 1. Pause active sequences
            var sequenceRepo = await _sequenceRepoCache.GetRepositoryForTenant(tenantCode);
            var allSequences = await sequenceRepo.GetAll();
            // Sequences already marked Paused in the read model get no further pause command. The
            // StepStatus comparison is exact and case-sensitive.
            var activeSequences = allSequences
                .Where(s => s.OpportunityAggregateID == e.AggregateID
                    && s.IsActive
                    && s.StepStatus != "Paused")
                .ToList();

            foreach (var seq in activeSequences)
            {
                await _commandSender.SendCommand(new PauseSequence
                {
                    ID = Guid.NewGuid(),
                    AggregateID = seq._id,
                    CreatedBy = cascadeBy
                }, tenantCode, CancellationToken.None, true);
            }

            // 2. Cancel pending queued actions
            var actionRepo = await _actionRepoCache.GetRepositoryForTenant(tenantCode);
            var actionList = await actionRepo.GetAll();
            // Only actions whose Status string equals "Pending" exactly are cancelled; actions in
            // any other status are left as they are.
            var pendingActions = actionList
                .Where(a => a.OpportunityAggregateID == e.AggregateID
                    && a.Status == "Pending")
                .ToList();

            // Built once and shared by every cancel command, with the label for the event's reason
            // appended after the colon.
            var cascadeReason = $"Cascaded from opportunity disqualification: {DisqualificationReasonLabels.ToLabel(e.Reason)}";

            foreach (var action in pendingActions)
            {
                await _commandSender.SendCommand(new CancelAction
                {
                    ID = Guid.NewGuid(),
                    AggregateID = action._id,
                    CreatedBy = cascadeBy,
                    CancelledBy = cascadeBy,
                    Reason = cascadeReason
                }, tenantCode, CancellationToken.None, true);
            }
        }
    }
}
