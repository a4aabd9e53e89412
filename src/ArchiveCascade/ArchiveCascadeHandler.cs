using TELTATRO.CQRS.Core.CQRS;
using TELTATRO.CQRS.Core.ReadModel;
using TELTATRO.CRM.Core.Domain.ActionQueue.Commands;
using TELTATRO.CRM.Core.Domain.Account.Events;
using TELTATRO.CRM.Core.Domain.Commitment.Commands;
using TELTATRO.CRM.Core.Domain.Commitment.Model.CommitmentParts;
using TELTATRO.CRM.Core.Domain.Opportunity.Commands;
using TELTATRO.CRM.Core.Domain.Opportunity.Events;
using TELTATRO.CRM.Core.Model;
using TELTATRO.Data.Core.Repositories;

namespace TELTATRO.CRM.Core.Domain.ArchiveCascade
{
    /// <summary>
    /// Cascade logic for archived companies and opportunities. Parent archive
    /// re-emits archive commands for every still-live child so each child's own
    /// event flows through the standard saga fan-out (search-index remove,
    /// related-index removal, etc.) — without re-listing the same logic at
    /// every parent's saga.
    ///
    /// Cascade matrix:
    ///   Company archive → non-archived opps archived,
    ///                    queued actions cancelled, active commitments cancelled.
    ///   Opp archive    → queued actions cancelled, active commitments cancelled.
    /// </summary>
    public class ArchiveCascadeHandler :
        ISubscribeToAsync<AccountArchived>,
        ISubscribeToAsync<OpportunityArchived>
    {
        private readonly ICommandSender _commandSender;
        private readonly IEntityRepositoryCache<OpportunityRecord, Guid> _oppRepoCache;
        /// <summary>
        /// Repositories are resolved per tenant on each event, so one handler instance serves every
        /// tenant.
        /// </summary>
        private readonly IEntityRepositoryCache<QueuedAction, Guid> _actionRepoCache;
        private readonly IEntityRepositoryCache<TELTATRO.CRM.Core.Model.Commitment, Guid> _commitmentRepoCache;

        public ArchiveCascadeHandler(
            ICommandSender commandSender,
            IEntityRepositoryCache<OpportunityRecord, Guid> oppRepoCache,
            IEntityRepositoryCache<QueuedAction, Guid> actionRepoCache,
            IEntityRepositoryCache<TELTATRO.CRM.Core.Model.Commitment, Guid> commitmentRepoCache)
        {
            _commandSender = commandSender;
            _oppRepoCache = oppRepoCache;
            _actionRepoCache = actionRepoCache;
            _commitmentRepoCache = commitmentRepoCache;
        }

        /// <summary>
        /// Only sends commands. Children change when those commands are handled, not inside this
        /// method.
        /// </summary>
        public async Task Apply(AccountArchived e, string tenantCode)
        {
            var companyId = e.AggregateID;
            // A null reason reads "(no reason given)". For example, Reason "Churned" gives
            // "Cascaded from company archive: Churned".
            var cascadeReason = $"Cascaded from company archive: {e.Reason ?? "(no reason given)"}";
            // Null or empty CreatedBy falls back to "cascade", so every cascaded command carries a
            // non-empty actor.
            var cascadeBy = string.IsNullOrEmpty(e.CreatedBy) ? "cascade" : e.CreatedBy;

            // 1. Cascade archive to every still-available opportunity owned by
            //    this company. The standard ArchiveOpportunity command emits
            //    OpportunityArchived which our other Apply(OpportunityArchived)
            //    handler then picks up — so each opp's queued actions and
            //    commitments get cancelled through the same single path.
            var opps = (await (await _oppRepoCache.GetRepositoryForTenant(tenantCode)).GetAll())
                .Where(o => o.CompanyAggregateID == companyId && !o.IsArchived)
                .ToList();

            // Already-archived opps are filtered out above, so they get no second archive command.
            // Each command gets a fresh ID.
            foreach (var opp in opps)
            {
                // Commands are awaited one at a time. A failure ends the method, and later opps,
                // actions and commitments of this company are not reached.
                await _commandSender.SendCommand(new ArchiveOpportunity
                {
                    ID = Guid.NewGuid(),
                    AggregateID = opp._id,
                    CreatedBy = cascadeBy,
                    Reason = cascadeReason,                }, tenantCode);
            }

            // 2. Cancel any queued actions linked to the company but not yet
            //    pinned to a specific opp (company-direct actions). Opp-linked
            //    actions are covered by the per-opp path above.
            var actions = (await (await _actionRepoCache.GetRepositoryForTenant(tenantCode)).GetAll())
                .Where(a => a.CompanyAggregateID == companyId
                         && a.OpportunityAggregateID == Guid.Empty
                         && a.Status == "Pending")
                .ToList();

            // Company-direct actions are those whose OpportunityAggregateID is Guid.Empty. Only
            // status "Pending", matched exactly and case-sensitively, is cancelled.
            foreach (var action in actions)
            {
                await _commandSender.SendCommand(new CancelAction
                {
                    ID = Guid.NewGuid(),
                    AggregateID = action._id,
                    CreatedBy = cascadeBy,
                    CancelledBy = cascadeBy,
                    Reason = cascadeReason,                }, tenantCode);
            }

            // 3. Cancel active commitments linked to the company but not pinned
            //    to an opp (company-direct commitments). Opp-linked ones are
            //    handled per-opp below.
            var commitments = (await (await _commitmentRepoCache.GetRepositoryForTenant(tenantCode)).GetAll())
                .Where(c => c.CompanyAggregateID == companyId
                         && c.OpportunityAggregateID == null
                         && c.Status == CommitmentStatus.Active)
                .ToList();

            // Here "no opp" is a null OpportunityAggregateID, while actions use Guid.Empty for the
            // same case.
            foreach (var commitment in commitments)
            {
                await _commandSender.SendCommand(new CancelCommitment
                {
                    ID = Guid.NewGuid(),
                    AggregateID = commitment._id,
                    CreatedBy = cascadeBy,
                    CancelledBy = cascadeBy,
                    Reason = cascadeReason,                }, tenantCode);
            }
        }

        /// <summary>
        /// Runs for direct opp archives and for those sent from the company cascade, so opp-linked
        /// actions and commitments are cancelled only here.
        /// </summary>
        public async Task Apply(OpportunityArchived e, string tenantCode)
        {
            var oppId = e.AggregateID;
            var cascadeReason = $"Cascaded from opportunity archive: {e.Reason ?? "(no reason given)"}";
            var cascadeBy = string.IsNullOrEmpty(e.CreatedBy) ? "cascade" : e.CreatedBy;

            // 1. Cancel queued actions linked to this opp. Mirrors the company-
            //    archive cascade but scoped per-opp.
            var actions = (await (await _actionRepoCache.GetRepositoryForTenant(tenantCode)).GetAll())
                .Where(a => a.OpportunityAggregateID == oppId && a.Status == "Pending")
                .ToList();

            // Any company matches. Status must equal "Pending" exactly. Actions with Guid.Empty as
            // their opp are left to the company path.
            foreach (var action in actions)
            {
                await _commandSender.SendCommand(new CancelAction
                {
                    ID = Guid.NewGuid(),
                    AggregateID = action._id,
                    CreatedBy = cascadeBy,
                    CancelledBy = cascadeBy,
                    Reason = cascadeReason,                }, tenantCode);
            }

            // 2. Cancel active commitments linked to this opp.
            var commitments = (await (await _commitmentRepoCache.GetRepositoryForTenant(tenantCode)).GetAll())
                .Where(c => c.OpportunityAggregateID == oppId && c.Status == CommitmentStatus.Active)
                .ToList();

            // Only Active commitments are cancelled. Commitments in any other status are left as
            // they are.
            foreach (var commitment in commitments)
            {
                await _commandSender.SendCommand(new CancelCommitment
                {
                    ID = Guid.NewGuid(),
                    AggregateID = commitment._id,
                    CreatedBy = cascadeBy,
                    CancelledBy = cascadeBy,
                    Reason = cascadeReason,                }, tenantCode);
            }
        }
    }
}
