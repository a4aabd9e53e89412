using TELTATRO.CRM.Core.Model;
using TELTATRO.Data.Core.Repositories;
using System.Text.Json;

namespace TELTATRO.CRM.Core.Domain.Activity
{
    /// <summary>
    /// Audit trail for agent-driven field changes. When an agent
    /// (actor with the "agents:" prefix) updates one or more fields on a company
    /// or opportunity, each observable field diff produces
    /// one ActivityEvent so the UI Activity tab can display
    /// "<agent-name> changed Email expectation from '<old>' to '<new>'".
    ///
    /// Session-user mutations are skipped here — their normal
    /// activity entries already cover provenance.
    /// </summary>
    public class AgentFieldAudit
    {
        /// <summary>
        /// Stored as the EventType of every event this class writes.
        /// </summary>
        public const string EventType = "AgentFieldChanged";

        private readonly IEntityRepositoryCache<ActivityEvent, Guid> _activityRepoCache;

        public AgentFieldAudit(IEntityRepositoryCache<ActivityEvent, Guid> activityRepoCache)
        {
            _activityRepoCache = activityRepoCache;
        }

        /// <summary>
        /// Record a batch of field changes by an agent. No-op if the actor isn't
        /// an agent (so session users never produce AgentFieldChanged events).
        /// Each change becomes one ActivityEvent so the UI can filter/group per
        /// field with proper old → new pairs.
        /// </summary>
        public async Task Record(
            string actor,
            string tenantCode,
            Guid? companyID,
            Guid? opportunityID,
            string recordLabel,  // e.g. "Company 'Example Inc'" or "Opportunity 'Q3 Renewal'"
            IReadOnlyList<FieldChange> changes)
        {
            // Skips non-agent actors and empty batches before touching the repository. A null
            // actor or a null list throws here.
            if (!ActorName.IsAgent(actor) || changes.Count == 0) return;

            var repo = await _activityRepoCache.GetRepositoryForTenant(tenantCode);
            // One timestamp for the whole batch, so its events share DateCreated and "at".
            var now = DateTime.UtcNow;

            foreach (var change in changes)
            {
                // Detail keeps the raw old and new values, nulls included, unlike Summary.
                var detailJson = JsonSerializer.Serialize(new
                {
                    actor,
                    field = change.Field,
                    oldValue = change.OldValue,
                    newValue = change.NewValue,
                    at = now
                });

                // Each change is written separately, so if one Upsert fails, the events already
                // written stay. Summary example: label "Company 'Example Inc'", field Email, old
                // null, new "a@b" gives "Company 'Example Inc' Email: (empty) → a@b". A null new
                // value renders blank.
                await repo.Upsert(new ActivityEvent
                {
                    _id = Guid.NewGuid(),
                    CompanyAggregateID = companyID,
                    OpportunityAggregateID = opportunityID,
                    EventType = EventType,
                    Summary = $"{recordLabel} {change.Field}: {change.OldValue ?? "(empty)"} → {change.NewValue}",
                    Detail = detailJson,
                    CreatedBy = actor,
                    DateCreated = now
                });
            }
        }
    }

    /// <summary>One observable field diff. Old / New stored as strings so the
    /// ActivityEvent shape stays uniform across types (Email, DecisionMakers,
    /// ExpectationNotes, ClosedReason, etc.).</summary>
    public record FieldChange(string Field, string? OldValue, string? NewValue);
}
