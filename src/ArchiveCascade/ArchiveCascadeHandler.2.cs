using TELTATRO.CQRS.Core.CQRS;
using TELTATRO.CQRS.Core.ReadModel;
using TELTATRO.Data.Core.Repositories;
using TELTATRO.CRM.Core.Domain.Account.Events;
using TELTATRO.CRM.Core.Domain.Commitment.Commands;
using TELTATRO.CRM.Core.Domain.Commitment.Model.CommitmentParts;
using TELTATRO.CRM.Core.Domain.ActionQueue.Commands;
using TELTATRO.CRM.Core.Domain.Opportunity.Commands;
using TELTATRO.CRM.Core.Domain.Opportunity.Events;
using TELTATRO.CRM.Core.Model;

namespace TELTATRO.CRM.Core.Domain.ArchiveCascade
{
    /// <summary>
    /// Event-driven cascade orchestrator for archive operations.
    ///
    /// On company archive: cascades FanOut to:
    ///   - Every non-archived opportunity in the same company
    ///   - Every pending action where CompanyAggregateID matches and OppID is empty
    ///     (company-level actions only)
    ///   - Every active commitment in the same company where OppID is also empty
    ///     (company-level commitments only)
    ///
    /// On opportunity archive: cascades to the opp's child pending actions and active
    /// opp-level commitments. Company stays unchanged.
    /// </summary>
    public class ArchiveCascadeHandler :
        ISubscribeToAsync<AccountArchived>,
        ISubscribeToAsync<OpportunityArchived>
    {
        private readonly ICommandSender _commandSender;
        private readonly IEntityRepositoryCache<OpportunityRecord, Guid> _oppRepoCache;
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
        /// Sends one command per matching record. Each command gets a fresh ID, so a repeated
        /// delivery of this event sends a new set of commands.
        /// </summary>
        public async Task Apply(AccountArchived e, string tenantCode)
        {
            Guid companyId = e.AggregateID;
            // A null reason still yields text, e.g. "Cascaded from company archive: (no reason
            // given)".
            string cascadeReason = $"Cascaded from company archive: {e.Reason ?? "(no reason given)"}";
            // A null or empty CreatedBy falls back to "cascade", so every cascaded command has an
            // author.
            string cascadeBy = string.IsNullOrEmpty(e.CreatedBy) ? "cascade" : e.CreatedBy;

            // Cascade target 1: all non-archived opps on the company
            var oppRepo = await _oppRepoCache.GetRepositoryForTenant(tenantCode);
            // Loads every opportunity of the tenant and filters in memory, so the cost grows with
            // tenant size. Opportunities already archived are skipped, so they are not archived
            // twice.
            var companyOpps = (await oppRepo.GetAll())
                .Where(o => o.CompanyAggregateID == companyId && !o.IsArchived)
                .ToList();

            // If archiving an opportunity raises OpportunityArchived, the other Apply below
            // cancels that opportunity's actions and commitments. Here only company-level children
            // are handled.
            foreach (var opp in companyOpps)
            {
                var oppArchiveCmd = new ArchiveOpportunity
                {
                    ID = Guid.NewGuid(),
                    AggregateID = opp._id,
                    CreatedBy = cascadeBy,
                    Reason = cascadeReason
                };
                // Commands are awaited one at a time. An exception ends the method and leaves
                // later records, and later targets, untouched.
                await _commandSender.SendCommand(oppArchiveCmd, tenantCode);
            }

            // Cascade target 2: pending actions where OppID is empty and CompanyID matches
            var actionRepo = await _actionRepoCache.GetRepositoryForTenant(tenantCode);
            // Company-level actions are those whose opportunity ID equals Guid.Empty. The status
            // test is an exact, case-sensitive match on "Pending".
            var pendingActions = (await actionRepo.GetAll())
                .Where(a => a.CompanyAggregateID == companyId
                         && a.OpportunityAggregateID == Guid.Empty
                         && a.Status == "Pending")
                .ToList();

            foreach (var action in pendingActions)
            {
                var cancelCmd = new CancelAction
                {
                    ID = Guid.NewGuid(),
                    AggregateID = action._id,
                    CreatedBy = cascadeBy,
                    CancelledBy = cascadeBy,
                    Reason = cascadeReason
                };
                await _commandSender.SendCommand(cancelCmd, tenantCode);
            }

            // Cascade target 3: active commitments where OppID is empty and CompanyID matches
            var commitmentRepo = await _commitmentRepoCache.GetRepositoryForTenant(tenantCode);
            // Company-level commitments are those whose opportunity link is null, unlike the
            // actions above, which are matched on Guid.Empty.
            var activeCompanyCommitments = (await commitmentRepo.GetAll())
                .Where(c => c.CompanyAggregateID == companyId
                         && c.OpportunityAggregateID == null
                         && c.Status == CommitmentStatus.Active)
                .ToList();

            foreach (var commitment in activeCompanyCommitments)
            {
                var cancelCmd = new CancelCommitment
                {
                    ID = Guid.NewGuid(),
                    AggregateID = commitment._id,
                    CreatedBy = cascadeBy,
                    CancelledBy = cascadeBy,
                    Reason = cascadeReason
                };
                await _commandSender.SendCommand(cancelCmd, tenantCode);
            }
        }

        /// <summary>
        /// Touches only the opportunity's pending actions and active commitments; the company is
        /// left unchanged.
        /// </summary>
        public async Task Apply(OpportunityArchived e, string tenantCode)
        {
            Guid oppId = e.AggregateID;
            string cascadeReason = $"Cascaded from opportunity archive: {e.Reason ?? "(no reason given)"}";
            string cascadeBy = string.IsNullOrEmpty(e.CreatedBy) ? "cascade" : e.CreatedBy;

            // Cascade target 1: pending actions where OppID matches child
            var actionRepo = await _actionRepoCache.GetRepositoryForTenant(tenantCode);
            // Matches by opportunity alone, whatever company the action records.
            var pendingActions = (await actionRepo.GetAll())
                .Where(a => a.OpportunityAggregateID == oppId && a.Status == "Pending")
                .ToList();

            foreach (var action in pendingActions)
            {
                var cancelCmd = new CancelAction
                {
                    ID = Guid.NewGuid(),
                    AggregateID = action._id,
                    CreatedBy = cascadeBy,
                    CancelledBy = cascadeBy,
                    Reason = cascadeReason
                };
                await _commandSender.SendCommand(cancelCmd, tenantCode);
            }

            // Cascade target 2: active commitments where OppID matches child
            var commitmentRepo = await _commitmentRepoCache.GetRepositoryForTenant(tenantCode);
            var activeOppCommitments = (await commitmentRepo.GetAll())
                .Where(c => c.OpportunityAggregateID == oppId
                         && c.Status == CommitmentStatus.Active)
                .ToList();

            foreach (var commitment in activeOppCommitments)
            {
                var cancelCmd = new CancelCommitment
                {
                    ID = Guid.NewGuid(),
                    AggregateID = commitment._id,
                    CreatedBy = cascadeBy,
                    CancelledBy = cascadeBy,
                    Reason = cascadeReason
                };
                await _commandSender.SendCommand(cancelCmd, tenantCode);
            }
        }
    }
}
