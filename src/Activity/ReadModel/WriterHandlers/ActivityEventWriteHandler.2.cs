using TELTATRO.CQRS.Core.ReadModel;
using TELTATRO.Data.Core.Repositories;
using TELTATRO.CRM.Core.Domain.Account.Events;
using TELTATRO.CRM.Core.Domain.ActionQueue.Events;
using TELTATRO.CRM.Core.Domain.Journey.Events;
using TELTATRO.CRM.Core.Domain.Opportunity.Events;
using TELTATRO.CRM.Core.Model;

namespace TELTATRO.CRM.Core.Domain.Activity.ReadModel.WriterHandlers
{
    /// <summary>
    /// Projects domain events into the activity timeline, one ActivityEvent per handled event.
    /// </summary>
    public class ActivityEventWriteHandler :
        ISubscribeToAsync<NewOrganizationAccountCreated>,
        ISubscribeToAsync<PrimaryContactCreated>,
        ISubscribeToAsync<AccountDetailsUpdated>,
        ISubscribeToAsync<AccountArchived>,
        ISubscribeToAsync<ContactAdded>,
        ISubscribeToAsync<ContactUpdated>,
        ISubscribeToAsync<ContactArchived>,
        ISubscribeToAsync<LeadQualified>,
        ISubscribeToAsync<CampaignAssigned>,
        ISubscribeToAsync<LeadNotesUpdated>,
        ISubscribeToAsync<OpportunityCreated>,
        ISubscribeToAsync<OpportunityStageChanged>,
        ISubscribeToAsync<OpportunityScoresUpdated>,
        ISubscribeToAsync<OpportunityDetailsUpdated>,
        ISubscribeToAsync<OpportunityArchived>,
        ISubscribeToAsync<OpportunityDisqualified>,
        ISubscribeToAsync<OpportunityRequalified>,
        ISubscribeToAsync<SequenceAssigned>,
        ISubscribeToAsync<SequenceAdvanced>,
        ISubscribeToAsync<SequencePaused>,
        ISubscribeToAsync<SequenceResumed>,
        ISubscribeToAsync<SequenceCompleted>,
        ISubscribeToAsync<SequenceCancelled>,
        ISubscribeToAsync<FollowUpQueued>,
        ISubscribeToAsync<CustomStepInserted>,
        ISubscribeToAsync<ActionQueued>,
        ISubscribeToAsync<ActionApproved>,
        ISubscribeToAsync<ActionRejected>,
        ISubscribeToAsync<ActionExecuted>
    {
        private readonly IEntityRepositoryCache<ActivityEvent, Guid> _repoCache;

        public ActivityEventWriteHandler(IEntityRepositoryCache<ActivityEvent, Guid> repoCache)
        {
            _repoCache = repoCache;
        }

        /// <summary>
        /// Each entry's _id is the source event's ID, so replaying an event writes to the same
        /// entry instead of adding a second one.
        /// </summary>
        private async Task Log(string tenantCode, Guid eventID, Guid? companyID, Guid? oppID,
            string eventType, string summary, string detail, string createdBy, DateTime created)
        {
            var repo = await _repoCache.GetRepositoryForTenant(tenantCode);
            var entry = new ActivityEvent
            {
                _id = eventID,
                CompanyAggregateID = companyID,
                OpportunityAggregateID = oppID,
                EventType = eventType,
                Summary = summary,
                Detail = detail,
                CreatedBy = createdBy,
                DateCreated = created
            };
            await repo.Upsert(entry, false);
        }

        // ---- Account Events ----

        public async Task Apply(NewOrganizationAccountCreated e, string tenantCode)
        {
            // Account events store their AggregateID in the company column and leave the
            // opportunity column null.
            await Log(tenantCode, e.ID, e.AggregateID, null,
                "CompanyCreated", $"Company created: {e.OrgCode} — {e.OrgName}",
                null, e.CreatedBy, e.Created);
        }

        public async Task Apply(PrimaryContactCreated e, string tenantCode)
        {
            // Contact is read with null-conditional access. If it is null, the summary still logs,
            // with blank names and no detail.
            await Log(tenantCode, e.ID, e.AggregateID, null,
                "ContactAdded", $"Contact added: {e.Contact?.FirstName} {e.Contact?.LastName}",
                e.Contact?.Title, e.CreatedBy, e.Created);
        }

        public async Task Apply(AccountDetailsUpdated e, string tenantCode)
        {
            await Log(tenantCode, e.ID, e.AggregateID, null,
                "CompanyUpdated", "Company details updated",
                $"Industry: {e.IndustryVertical}, City: {e.City}",
                e.CreatedBy, e.Created);
        }

        public async Task Apply(AccountArchived e, string tenantCode)
        {
            await Log(tenantCode, e.ID, e.AggregateID, null,
                "CompanyArchived", "Company archived", e.Reason,
                e.CreatedBy, e.Created);
        }

        // ---- Contact Events ----

        public async Task Apply(ContactAdded e, string tenantCode)
        {
            // Contact events are logged against the company column, using the event's AggregateID.
            await Log(tenantCode, e.ID, e.AggregateID, null,
                "ContactAdded", $"Contact added: {e.FirstName} {e.LastName}{(e.IsDecisionMaker ? " (Decision Maker)" : "")}",
                e.Title, e.CreatedBy, e.Created);
        }

        public async Task Apply(ContactUpdated e, string tenantCode)
        {
            await Log(tenantCode, e.ID, e.AggregateID, null,
                "ContactUpdated", $"Contact updated: {e.FirstName} {e.LastName}",
                e.Title, e.CreatedBy, e.Created);
        }

        public async Task Apply(ContactArchived e, string tenantCode)
        {
            await Log(tenantCode, e.ID, e.AggregateID, null,
                "ContactArchived", "Contact archived", null,
                e.CreatedBy, e.Created);
        }

        // ---- Lead Qualification Events ----

        public async Task Apply(LeadQualified e, string tenantCode)
        {
            // Lead events store AggregateID in the company column, like account events.
            await Log(tenantCode, e.ID, e.AggregateID, null,
                "LeadQualified", $"Lead qualified: WS={e.WorkstreamScore} TELTATRO={e.B380Score} Rec={e.Recommendation}",
                null, e.CreatedBy, e.Created);
        }

        public async Task Apply(CampaignAssigned e, string tenantCode)
        {
            await Log(tenantCode, e.ID, e.AggregateID, null,
                "CampaignAssigned", $"Campaign assigned: {e.CampaignCode}",
                null, e.CreatedBy, e.Created);
        }

        public async Task Apply(LeadNotesUpdated e, string tenantCode)
        {
            // Notes longer than 80 characters keep their first 80 plus "...", e.g. a 100-character
            // note becomes 83 characters. Shorter or null notes pass through unchanged.
            await Log(tenantCode, e.ID, e.AggregateID, null,
                "LeadNotesUpdated", "Lead notes updated",
                e.LeadNotes?.Length > 80 ? e.LeadNotes.Substring(0, 80) + "..." : e.LeadNotes,
                e.CreatedBy, e.Created);
        }

        // ---- Opportunity Events ----

        public async Task Apply(OpportunityCreated e, string tenantCode)
        {
            // Only opportunity creation fills both columns. Later opportunity events leave the
            // company null, so a query by company finds only this entry of an opportunity's
            // history.
            await Log(tenantCode, e.ID, e.CompanyAggregateID, e.AggregateID,
                "OpportunityCreated", $"Opportunity created: {e.Name}",
                e.AgentNotes, e.CreatedBy, e.Created);
        }

        public async Task Apply(OpportunityStageChanged e, string tenantCode)
        {
            await Log(tenantCode, e.ID, null, e.AggregateID,
                "StageChanged", $"Stage: {e.PreviousStage} → {e.NewStage}",
                e.Reason, e.CreatedBy, e.Created);
        }

        public async Task Apply(OpportunityScoresUpdated e, string tenantCode)
        {
            await Log(tenantCode, e.ID, null, e.AggregateID,
                "ScoresUpdated", $"Scores updated: WS={e.WorkstreamScore} TELTATRO={e.B380Score} Rec={e.Recommendation}",
                null, e.CreatedBy, e.Created);
        }

        public async Task Apply(OpportunityDetailsUpdated e, string tenantCode)
        {
            // The name is appended only when the event carries one; otherwise the summary is just
            // "Opportunity updated".
            await Log(tenantCode, e.ID, null, e.AggregateID,
                "OpportunityUpdated", "Opportunity updated" + (e.Name != null ? $": {e.Name}" : ""),
                e.AgentNotes, e.CreatedBy, e.Created);
        }

        public async Task Apply(OpportunityArchived e, string tenantCode)
        {
            await Log(tenantCode, e.ID, null, e.AggregateID,
                "OpportunityArchived", "Opportunity archived", e.Reason,
                e.CreatedBy, e.Created);
        }

        public async Task Apply(OpportunityDisqualified e, string tenantCode)
        {
            // The disqualification reason is shown through its label mapping, not its raw value.
            await Log(tenantCode, e.ID, null, e.AggregateID,
                "OpportunityDisqualified", $"Disqualified from {e.PreviousStage}: {TELTATRO.CRM.Core.Domain.Opportunity.Model.OpportunityParts.DisqualificationReasonLabels.ToLabel(e.Reason)}",
                e.Note, e.CreatedBy, e.Created);
        }

        public async Task Apply(OpportunityRequalified e, string tenantCode)
        {
            await Log(tenantCode, e.ID, null, e.AggregateID,
                "OpportunityRequalified", $"Requalified: returned to {e.ReturnedToStage}",
                null, e.CreatedBy, e.Created);
        }

        // ---- Journey Events ----

        public async Task Apply(SequenceAssigned e, string tenantCode)
        {
            // This event takes the opportunity from OpportunityAggregateID. The other sequence
            // events store their own AggregateID in the opportunity column.
            await Log(tenantCode, e.ID, null, e.OpportunityAggregateID,
                "SequenceAssigned", $"Sequence assigned: {e.TemplateName} at step {e.StartingStep}",
                e.CustomNotes, e.CreatedBy, e.Created);
        }

        public async Task Apply(SequenceAdvanced e, string tenantCode)
        {
            await Log(tenantCode, e.ID, null, e.AggregateID,
                "SequenceAdvanced", $"Sequence advanced: step {e.FromStep} → {e.ToStep} ({e.Trigger})",
                null, e.CreatedBy, e.Created);
        }

        public async Task Apply(SequencePaused e, string tenantCode)
        {
            await Log(tenantCode, e.ID, null, e.AggregateID,
                "SequencePaused", "Sequence paused", null, e.CreatedBy, e.Created);
        }

        public async Task Apply(SequenceResumed e, string tenantCode)
        {
            await Log(tenantCode, e.ID, null, e.AggregateID,
                "SequenceResumed", "Sequence resumed", null, e.CreatedBy, e.Created);
        }

        public async Task Apply(SequenceCompleted e, string tenantCode)
        {
            await Log(tenantCode, e.ID, null, e.AggregateID,
                "SequenceCompleted", "Sequence completed", null, e.CreatedBy, e.Created);
        }

        public async Task Apply(SequenceCancelled e, string tenantCode)
        {
            await Log(tenantCode, e.ID, null, e.AggregateID,
                "SequenceCancelled", "Sequence cancelled", e.Reason, e.CreatedBy, e.Created);
        }

        public async Task Apply(FollowUpQueued e, string tenantCode)
        {
            await Log(tenantCode, e.ID, null, e.AggregateID,
                "FollowUpQueued", $"Follow-up #{e.FollowUpCount} queued for step {e.StepNumber}",
                null, e.CreatedBy, e.Created);
        }

        public async Task Apply(CustomStepInserted e, string tenantCode)
        {
            // NewStep is read without a null check, so the event must carry a step.
            await Log(tenantCode, e.ID, null, e.AggregateID,
                "CustomStepInserted", $"Custom step inserted after step {e.AfterStep}: {e.NewStep.Name}",
                e.NewStep.ActionType, e.CreatedBy, e.Created);
        }

        // ---- Action Events ----

        public async Task Apply(ActionQueued e, string tenantCode)
        {
            // The queued action's opportunity ID goes in the opportunity column, so a
            // company-level action is logged with Guid.Empty there. The later action events store
            // the action's own AggregateID instead.
            await Log(tenantCode, e.ID, null, e.OpportunityAggregateID,
                "ActionQueued", $"Action queued: {e.ActionType} ({e.Priority})",
                e.AgentReasoning, e.CreatedBy, e.Created);
        }

        public async Task Apply(ActionApproved e, string tenantCode)
        {
            await Log(tenantCode, e.ID, null, e.AggregateID,
                "ActionApproved", $"Action approved by {e.DecidedBy}",
                null, e.CreatedBy, e.Created);
        }

        public async Task Apply(ActionRejected e, string tenantCode)
        {
            await Log(tenantCode, e.ID, null, e.AggregateID,
                "ActionRejected", $"Action rejected by {e.DecidedBy}",
                e.Reason, e.CreatedBy, e.Created);
        }

        public async Task Apply(ActionExecuted e, string tenantCode)
        {
            await Log(tenantCode, e.ID, null, e.AggregateID,
                "ActionExecuted", "Action executed",
                null, e.CreatedBy, e.Created);
        }
    }
}
