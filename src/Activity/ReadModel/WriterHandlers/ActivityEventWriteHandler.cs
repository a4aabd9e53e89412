/*
 * Turns account, opportunity, journey and action-queue events into a per-tenant ActivityEvent
 * timeline, one row per event. Each Apply picks an event type string, a one-line summary, an
 * optional detail and the company and opportunity links, then hands them to Log, which upserts the
 * row keyed by the event's own ID. Account events link only the company, and opportunity events
 * link the opportunity, with OpportunityCreated also linking the company. Most journey and action
 * events find their opportunity by reading the QueuedAction or SequenceInstance read model, so
 * those rows need to exist first. If they don't, the activity is still logged with no opportunity
 * link.
 */
using TELTATRO.CQRS.Core.ReadModel;
using TELTATRO.CRM.Core.Domain.Account.Events;
using TELTATRO.CRM.Core.Domain.ActionQueue.Events;
using TELTATRO.CRM.Core.Domain.Journey.Events;
using TELTATRO.CRM.Core.Model;
using TELTATRO.Data.Core.Repositories;

namespace TELTATRO.CRM.Core.Domain.Activity.ReadModel.WriterHandlers
{
	public class ActivityEventWriteHandler :
		// Account events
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
		ISubscribeToAsync<AccountReclassified>,
		ISubscribeToAsync<AccountContactsLinked>,
		// Opportunity events
		ISubscribeToAsync<Opportunity.Events.OpportunityCreated>,
		ISubscribeToAsync<Opportunity.Events.OpportunityStageChanged>,
		ISubscribeToAsync<Opportunity.Events.OpportunityScoresUpdated>,
		ISubscribeToAsync<Opportunity.Events.OpportunityDetailsUpdated>,
		ISubscribeToAsync<Opportunity.Events.OpportunityArchived>,
		ISubscribeToAsync<Opportunity.Events.OpportunityDisqualified>,
		ISubscribeToAsync<Opportunity.Events.OpportunityRequalified>,
		// Journey events
		ISubscribeToAsync<SequenceAssigned>,
		ISubscribeToAsync<SequenceAdvanced>,
		ISubscribeToAsync<SequencePaused>,
		ISubscribeToAsync<SequenceResumed>,
		ISubscribeToAsync<SequenceCompleted>,
		ISubscribeToAsync<SequenceCancelled>,
		ISubscribeToAsync<FollowUpQueued>,
		ISubscribeToAsync<CustomStepInserted>,
		// ActionQueue events
		ISubscribeToAsync<ActionQueued>,
		ISubscribeToAsync<ActionApproved>,
		ISubscribeToAsync<ActionRejected>,
		ISubscribeToAsync<ActionExecuted>
	{
		/// <summary>
		/// The timeline store that every Apply writes to through Log.
		/// </summary>
		private readonly IEntityRepositoryCache<ActivityEvent, Guid> _repoCache;
		/// <summary>
		/// Only read, to recover the opportunity of an action from its QueuedAction row.
		/// </summary>
		private readonly IEntityRepositoryCache<QueuedAction, Guid> _actionRepoCache;
		/// <summary>
		/// Only read, to recover the opportunity of a sequence from its SequenceInstance row.
		/// </summary>
		private readonly IEntityRepositoryCache<SequenceInstance, Guid> _sequenceRepoCache;

		public ActivityEventWriteHandler(IEntityRepositoryCache<ActivityEvent, Guid> repoCache,
			IEntityRepositoryCache<QueuedAction, Guid> actionRepoCache,
			IEntityRepositoryCache<SequenceInstance, Guid> sequenceRepoCache)
		{ _repoCache = repoCache; _actionRepoCache = actionRepoCache; _sequenceRepoCache = sequenceRepoCache; }

		/// <summary>
		/// Builds one ActivityEvent and upserts it. The row key is the event's ID, so applying the
		/// same event again targets the same row instead of adding a second one. Either link may be
		/// null.
		/// </summary>
		private async Task Log(string tenantCode, Guid eventID, Guid? companyID,
			Guid? oppID, string eventType, string summary, string? detail,
			string? createdBy, DateTime created)
		{
			var repo = await _repoCache.GetRepositoryForTenant(tenantCode);
			var act = new ActivityEvent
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
			await repo.Upsert(act, false);
		}

		/// <summary>
		/// Later action and journey events carry only their own aggregate's key; the opportunity is
		/// read from the QueuedAction or SequenceInstance row written when the action was queued or
		/// the sequence assigned.
		/// </summary>
		private async Task<Guid?> ActionOpportunity(string tenantCode, Guid actionID) =>
			(await (await _actionRepoCache.GetRepositoryForTenant(tenantCode)).GetByID(actionID))?.OpportunityAggregateID;

		/// <summary>
		/// Works like ActionOpportunity against SequenceInstance rows. It yields null when the
		/// tenant has no row for sequenceID or the row has no opportunity.
		/// </summary>
		private async Task<Guid?> SequenceOpportunity(string tenantCode, Guid sequenceID) =>
			(await (await _sequenceRepoCache.GetRepositoryForTenant(tenantCode)).GetByID(sequenceID))?.OpportunityAggregateID;

		// ── Account events ────────────────────────────────────────────────────

		public async Task Apply(NewOrganizationAccountCreated e, string tenantCode) =>
			await Log(tenantCode, e.ID, e.AggregateID, null,
				"CompanyCreated", $"Company created: {e.OrgCode} — {e.OrgName}",
				null, e.CreatedBy, e.Created);

		/// <summary>
		/// Contact may be null. The null-conditional access then gives empty names and a null
		/// detail, leaving the summary as "Contact added:" followed by blanks.
		/// </summary>
		public async Task Apply(PrimaryContactCreated e, string tenantCode) =>
			await Log(tenantCode, e.ID, e.AggregateID, null,
				"ContactAdded", $"Contact added: {e.Contact?.FirstName} {e.Contact?.LastName}",
				e.Contact?.Title, e.CreatedBy, e.Created);

		/// <summary>
		/// The detail is always built, so null fields still produce the text "Industry: , City: ".
		/// </summary>
		public async Task Apply(AccountDetailsUpdated e, string tenantCode) =>
			await Log(tenantCode, e.ID, e.AggregateID, null,
				"CompanyUpdated", "Company details updated",
				$"Industry: {e.IndustryVertical}, City: {e.City}", e.CreatedBy, e.Created);

		public async Task Apply(AccountArchived e, string tenantCode) =>
			await Log(tenantCode, e.ID, e.AggregateID, null,
				"CompanyArchived", "Company archived",
				e.Reason, e.CreatedBy, e.Created);

		/// <summary>
		/// A decision maker gets the suffix " (Decision Maker)" appended to the summary, and the
		/// contact's title goes in the detail.
		/// </summary>
		public async Task Apply(ContactAdded e, string tenantCode) =>
			await Log(tenantCode, e.ID, e.AggregateID, null,
				"ContactAdded", $"Contact added: {e.FirstName} {e.LastName}" +
				(e.IsDecisionMaker ? " (Decision Maker)" : ""),
				e.Title, e.CreatedBy, e.Created);

		public async Task Apply(ContactUpdated e, string tenantCode) =>
			await Log(tenantCode, e.ID, e.AggregateID, null,
				"ContactUpdated", $"Contact updated: {e.FirstName} {e.LastName}",
				e.Title, e.CreatedBy, e.Created);

		public async Task Apply(ContactArchived e, string tenantCode) =>
			await Log(tenantCode, e.ID, e.AggregateID, null,
				"ContactArchived", "Contact archived", null, e.CreatedBy, e.Created);

		/// <summary>
		/// The summary embeds the raw score and recommendation values in the same format as
		/// ScoresUpdated. This row links the company, while ScoresUpdated links the opportunity.
		/// </summary>
		public async Task Apply(LeadQualified e, string tenantCode) =>
			await Log(tenantCode, e.ID, e.AggregateID, null,
				"LeadQualified", $"Lead qualified: WS={e.WorkstreamScore} TELTATRO={e.B380Score} Rec={e.Recommendation}",
				null, e.CreatedBy, e.Created);

		public async Task Apply(CampaignAssigned e, string tenantCode) =>
			await Log(tenantCode, e.ID, e.AggregateID, null,
				"CampaignAssigned", $"Campaign assigned: {e.CampaignCode}",
				null, e.CreatedBy, e.Created);

		/// <summary>
		/// Notes longer than 80 characters are cut to their first 80 plus "...", so 100 characters
		/// become an 83-character detail. For null notes the comparison is false, so null, short
		/// and exactly 80-character notes pass unchanged.
		/// </summary>
		public async Task Apply(LeadNotesUpdated e, string tenantCode) =>
			await Log(tenantCode, e.ID, e.AggregateID, null,
				"LeadNotesUpdated", "Lead notes updated",
				e.LeadNotes?.Length > 80 ? e.LeadNotes[..80] + "..." : e.LeadNotes,
				e.CreatedBy, e.Created);

		public async Task Apply(AccountReclassified e, string tenantCode) =>
			await Log(tenantCode, e.ID, e.AggregateID, null,
				"AccountReclassified", $"Account reclassified: status {e.AccountStatus}, urgency {e.AccountUrgency}",
				e.Group, e.CreatedBy, e.Created);

		public async Task Apply(AccountContactsLinked e, string tenantCode) =>
			await Log(tenantCode, e.ID, e.AggregateID, null,
				"AccountContactsLinked", "Account contacts linked",
				$"Primary: {e.PrimaryContactID}, Billing: {e.BillingContactID}, Technical: {e.TechnicalPrimaryContactID}",
				e.CreatedBy, e.Created);

		// ── Opportunity events ────────────────────────────────────────────────

		public async Task Apply(Opportunity.Events.OpportunityCreated e, string tenantCode) =>
			await Log(tenantCode, e.ID, e.CompanyAggregateID, e.AggregateID,
				"OpportunityCreated", $"Opportunity created: {e.Name}",
				e.AgentNotes, e.CreatedBy, e.Created);

		/// <summary>
		/// From here on, opportunity events pass a null company and only the opportunity ID, so
		/// these rows carry no company link.
		/// </summary>
		public async Task Apply(Opportunity.Events.OpportunityStageChanged e, string tenantCode) =>
			await Log(tenantCode, e.ID, null, e.AggregateID,
				"StageChanged", $"Stage: {e.PreviousStage} → {e.NewStage}",
				e.Reason, e.CreatedBy, e.Created);

		public async Task Apply(Opportunity.Events.OpportunityScoresUpdated e, string tenantCode) =>
			await Log(tenantCode, e.ID, null, e.AggregateID,
				"ScoresUpdated", $"Scores updated: WS={e.WorkstreamScore} TELTATRO={e.B380Score} Rec={e.Recommendation}",
				null, e.CreatedBy, e.Created);

		/// <summary>
		/// A null Name leaves the summary as "Opportunity updated"; otherwise ": " and the name are
		/// appended.
		/// </summary>
		public async Task Apply(Opportunity.Events.OpportunityDetailsUpdated e, string tenantCode) =>
			await Log(tenantCode, e.ID, null, e.AggregateID,
				"OpportunityUpdated", "Opportunity updated" + (e.Name != null ? $": {e.Name}" : ""),
				e.AgentNotes, e.CreatedBy, e.Created);

		public async Task Apply(Opportunity.Events.OpportunityArchived e, string tenantCode) =>
			await Log(tenantCode, e.ID, null, e.AggregateID,
				"OpportunityArchived", "Opportunity archived",
				e.Reason, e.CreatedBy, e.Created);

		/// <summary>
		/// The reason is shown through its display label from DisqualificationReasonLabels, and the
		/// free-text Note goes in the detail.
		/// </summary>
		public async Task Apply(Opportunity.Events.OpportunityDisqualified e, string tenantCode) =>
			await Log(tenantCode, e.ID, null, e.AggregateID,
				"OpportunityDisqualified",
				$"Disqualified from {e.PreviousStage}: {Opportunity.Model.OpportunityParts.DisqualificationReasonLabels.ToLabel(e.Reason)}",
				e.Note, e.CreatedBy, e.Created);

		public async Task Apply(Opportunity.Events.OpportunityRequalified e, string tenantCode) =>
			await Log(tenantCode, e.ID, null, e.AggregateID,
				"OpportunityRequalified", $"Requalified: returned to {e.ReturnedToStage}",
				null, e.CreatedBy, e.Created);

		// ── Journey events ────────────────────────────────────────────────────

		public async Task Apply(SequenceAssigned e, string tenantCode) =>
			await Log(tenantCode, e.ID, null, e.OpportunityAggregateID,
				"SequenceAssigned", $"Sequence assigned: {e.TemplateName} at step {e.StartingStep}",
				e.CustomNotes, e.CreatedBy, e.Created);

		/// <summary>
		/// Apart from SequenceAssigned, which uses e.OpportunityAggregateID, journey events store
		/// the opportunity of the SequenceInstance row keyed by e.AggregateID in the opportunity link.
		/// </summary>
		public async Task Apply(SequenceAdvanced e, string tenantCode) =>
			await Log(tenantCode, e.ID, null, await SequenceOpportunity(tenantCode, e.AggregateID),
				"SequenceAdvanced", $"Sequence advanced: step {e.FromStep} → {e.ToStep} ({e.Trigger})",
				null, e.CreatedBy, e.Created);

		/// <summary>
		/// Paused, resumed, completed and cancelled differ only in the type string, the summary
		/// and, for cancellation, the reason as detail. All of them resolve the opportunity through
		/// the sequence row.
		/// </summary>
		public async Task Apply(SequencePaused e, string tenantCode) =>
			await Log(tenantCode, e.ID, null, await SequenceOpportunity(tenantCode, e.AggregateID),
				"SequencePaused", "Sequence paused", null, e.CreatedBy, e.Created);

		public async Task Apply(SequenceResumed e, string tenantCode) =>
			await Log(tenantCode, e.ID, null, await SequenceOpportunity(tenantCode, e.AggregateID),
				"SequenceResumed", "Sequence resumed", null, e.CreatedBy, e.Created);

		public async Task Apply(SequenceCompleted e, string tenantCode) =>
			await Log(tenantCode, e.ID, null, await SequenceOpportunity(tenantCode, e.AggregateID),
				"SequenceCompleted", "Sequence completed", null, e.CreatedBy, e.Created);

		public async Task Apply(SequenceCancelled e, string tenantCode) =>
			await Log(tenantCode, e.ID, null, await SequenceOpportunity(tenantCode, e.AggregateID),
				"SequenceCancelled", "Sequence cancelled",
				e.Reason, e.CreatedBy, e.Created);

		/// <summary>
		/// For example, FollowUpCount 2 at StepNumber 3 gives "Follow-up #2 queued for step 3".
		/// </summary>
		public async Task Apply(FollowUpQueued e, string tenantCode) =>
			await Log(tenantCode, e.ID, null, await SequenceOpportunity(tenantCode, e.AggregateID),
				"FollowUpQueued", $"Follow-up #{e.FollowUpCount} queued for step {e.StepNumber}",
				null, e.CreatedBy, e.Created);

		/// <summary>
		/// The summary names the inserted step, and the detail carries that step's ActionType.
		/// </summary>
		public async Task Apply(CustomStepInserted e, string tenantCode) =>
			await Log(tenantCode, e.ID, null, await SequenceOpportunity(tenantCode, e.AggregateID),
				"CustomStepInserted",
				$"Custom step inserted after step {e.AfterStep}: {e.NewStep.Name}",
				e.NewStep.ActionType, e.CreatedBy, e.Created);

		// ── ActionQueue events ────────────────────────────────────────────────

		public async Task Apply(ActionQueued e, string tenantCode) =>
			await Log(tenantCode, e.ID, null, e.OpportunityAggregateID,
				"ActionQueued", $"Action queued: {e.ActionType} ({e.Priority})",
				e.AgentReasoning, e.CreatedBy, e.Created);

		/// <summary>
		/// Approve, reject and execute store the opportunity of the QueuedAction row keyed by
		/// e.AggregateID in the opportunity link, as ActionQueued stores e.OpportunityAggregateID.
		/// </summary>
		public async Task Apply(ActionApproved e, string tenantCode) =>
			await Log(tenantCode, e.ID, null, await ActionOpportunity(tenantCode, e.AggregateID),
				"ActionApproved", $"Action approved by {e.DecidedBy}",
				null, e.CreatedBy, e.Created);

		/// <summary>
		/// The decider goes in the summary and the rejection reason in the detail.
		/// </summary>
		public async Task Apply(ActionRejected e, string tenantCode) =>
			await Log(tenantCode, e.ID, null, await ActionOpportunity(tenantCode, e.AggregateID),
				"ActionRejected", $"Action rejected by {e.DecidedBy}",
				e.Reason, e.CreatedBy, e.Created);

		/// <summary>
		/// This is the last action event logged here. ActionReopened and ActionCancelled are not
		/// subscribed, so they add no timeline rows through this handler.
		/// </summary>
		public async Task Apply(ActionExecuted e, string tenantCode) =>
			await Log(tenantCode, e.ID, null, await ActionOpportunity(tenantCode, e.AggregateID),
				"ActionExecuted", "Action executed",
				null, e.CreatedBy, e.Created);
	}
}
