/*
 * Checks the activity timeline read model and the helpers that audit changes made by agents. The
 * first tests send commands across accounts, opportunities, journeys and queued actions, then read
 * the ActivityEvent rows and look each one up by EventType to check its summary, its detail and
 * the company and opportunity ids it links to. The remaining tests call FieldChanges,
 * AgentFieldAudit and ActorName directly to pin down how a field diff is built, when audit rows
 * are written, and how the actor name is taken from a caller's claims.
 */
using System.Security.Claims;
using TELTATRO.CRM.Core.Domain.Account.Commands;
using TELTATRO.CRM.Core.Domain.ActionQueue.Commands;
using TELTATRO.CRM.Core.Domain.ActionQueue.Model.ActionQueueParts;
using TELTATRO.CRM.Core.Domain.Activity;
using TELTATRO.CRM.Core.Domain.Journey.Commands;
using TELTATRO.CRM.Core.Domain.Opportunity.Commands;
using TELTATRO.CRM.Core.Domain.Opportunity.Model.OpportunityParts;
using TELTATRO.CRM.Core.Model;

namespace TELTATRO.CRM.Core.Tests;

public class ActivityTests
{
    private readonly Crm _crm = new();

    [Fact]
    public async Task Timeline_OneEntryPerEventWithItsSummaryAndLinks()
    {
        Guid account = Guid.NewGuid(), opp = Guid.NewGuid(), journey = Guid.NewGuid(), action = Guid.NewGuid();
        await _crm.Send(new CreateNewOrganizationAccountWithContact { AggregateID = account, OrgCode = "EXA", OrgName = "Example" });
        await _crm.Send(new AddContact { AggregateID = account, ContactID = Guid.NewGuid(), FirstName = "Grace", LastName = "Hopper", IsDecisionMaker = true });
        await _crm.Send(new SetLeadNotes { AggregateID = account, LeadNotes = new string('n', 200) });
        await _crm.Send(new CreateOpportunity { AggregateID = opp, CompanyAggregateID = account, Name = "Renewal" });
        await _crm.Send(new UpdateOpportunityStage { AggregateID = opp, NewStage = OpportunityStage.Qualified });
        await _crm.Send(new DisqualifyOpportunity { AggregateID = opp, Reason = DisqualificationReason.NoBudget, Note = " later " });
        await _crm.Send(new AssignSequence { AggregateID = journey, OpportunityAggregateID = opp, TemplateName = "Nurture", TotalSteps = 2 });
        await _crm.Send(new AdvanceSequence { AggregateID = journey });
        await _crm.Send(new QueueAction { AggregateID = action, OpportunityAggregateID = opp, ActionType = ActionType.ScheduleCall, Priority = ActionPriority.High, AgentReasoning = "asked" });
        await _crm.Send(new ApproveAction { AggregateID = action, DecidedBy = "bob" });
        await _crm.Send(new ReopenAction { AggregateID = action });

        // ToDictionary throws on a repeated key, so this line also requires each event type to
        // appear only once in this run.
        var timeline = (await _crm.Rows<ActivityEvent>()).ToDictionary(a => a.EventType!);
        // The expected keys have no entry for the reopen sent last, so that event adds no timeline
        // row.
        Assert.Equal(["ActionApproved", "ActionQueued", "CompanyCreated", "ContactAdded", "LeadNotesUpdated", "OpportunityCreated",
            "OpportunityDisqualified", "SequenceAdvanced", "SequenceAssigned", "StageChanged"], timeline.Keys.Order());
        Assert.Equal("Contact added: Grace Hopper (Decision Maker)", timeline["ContactAdded"].Summary);
        // Notes of 200 characters are cut to their first 80 plus an ellipsis, while the next test
        // shows that exactly 80 are kept whole.
        Assert.Equal(new string('n', 80) + "...", timeline["LeadNotesUpdated"].Detail);
        Assert.Equal((account, opp), (timeline["OpportunityCreated"].CompanyAggregateID, timeline["OpportunityCreated"].OpportunityAggregateID));
        // A stage-change row carries no company id, unlike OpportunityCreated, which links both
        // the company and the opportunity.
        Assert.Equal(("Stage: New → Qualified", (Guid?)null), (timeline["StageChanged"].Summary, timeline["StageChanged"].CompanyAggregateID));
        // The summary names the stage the opportunity was in before (Qualified) and gives the
        // reason as readable text. The note is stored trimmed of its surrounding spaces.
        Assert.Equal(("Disqualified from Qualified: No budget", "later"), (timeline["OpportunityDisqualified"].Summary, timeline["OpportunityDisqualified"].Detail));
        // Journey rows link to the opportunity given at assignment, and the advance row checked
        // below gets it too, although AdvanceSequence sent none.
        Assert.Equal(("Sequence assigned: Nurture at step 1", (Guid?)opp), (timeline["SequenceAssigned"].Summary, timeline["SequenceAssigned"].OpportunityAggregateID));
        Assert.Equal(("Action queued: ScheduleCall (High)", "asked"), (timeline["ActionQueued"].Summary, timeline["ActionQueued"].Detail));
        Assert.Equal((Guid?)opp, timeline["SequenceAdvanced"].OpportunityAggregateID);
        // The approval row links to the opportunity taken from the queued action, since
        // ApproveAction carried no opportunity id.
        Assert.Equal(("Action approved by bob", (Guid?)opp), (timeline["ActionApproved"].Summary, timeline["ActionApproved"].OpportunityAggregateID));
    }

    [Fact]
    public async Task LeadNotes_UpTo80CharactersAreKeptWhole()
    {
        var account = Guid.NewGuid();
        await _crm.Send(new SetLeadNotes { AggregateID = account, LeadNotes = new string('n', 80) });

        Assert.Equal(new string('n', 80), Assert.Single(await _crm.Rows<ActivityEvent>()).Detail);
    }

    [Fact]
    public async Task AgentFieldAudit_RecordsAgentChangesOnly()
    {
        // The audit writes through this sender's ActivityEvent repository cache, so its rows show
        // up in _crm.Rows.
        var audit = new AgentFieldAudit(_crm.Sender.RepositoryCache<ActivityEvent>());
        var record = new OrganizationAccount { OrgName = "Example", City = "Leeds", GoogleRating = 1.50m };
        // Between compares each named value with the record's current one. OrgName is unchanged
        // and State is null, so only City and Email come out, as the summaries below show.
        var changes = FieldChanges.Between(record, ("OrgName", "Example"), ("City", "York"), ("State", null), ("Email", "a@b"));
        var company = Guid.NewGuid();

        // An actor that is not an agent writes nothing, even with changes present.
        await audit.Record("alice", Crm.Tenant, company, null, "Company 'Example'", changes);
        Assert.Empty(await _crm.Rows<ActivityEvent>());
        // An agent actor with an empty change list also writes nothing.
        await audit.Record("agents:scout", Crm.Tenant, company, null, "Company 'Example'", []);
        Assert.Empty(await _crm.Rows<ActivityEvent>());

        await audit.Record("agents:scout", Crm.Tenant, company, null, "Company 'Example'", changes);
        var entries = await _crm.Rows<ActivityEvent>();
        Assert.All(entries, e => Assert.Equal(("AgentFieldChanged", "agents:scout", (Guid?)company), (e.EventType, e.CreatedBy, e.CompanyAggregateID)));
        // A field that was null on the record reads as (empty) in the summary, while the JSON
        // detail keeps a real null.
        Assert.Equal(["Company 'Example' City: Leeds → York", "Company 'Example' Email: (empty) → a@b"], entries.Select(e => e.Summary).Order());
        Assert.Contains("\"oldValue\":null", entries.Single(e => e.Summary!.Contains("Email")).Detail);
    }

    [Fact]
    public void FieldChanges_ComparesAsTextAndSkipsNulls()
    {
        var record = new OrganizationAccount { OrgName = "Example", GoogleRating = 1.50m, City = "" };

        // Values are compared as text, so 1.50m and 1.5m differ because their strings differ.
        // Lower-case orgname matches no property and gets a null old value, while OrgName equals
        // Example and is dropped. An empty string and a space differ, and a null new value is
        // skipped.
        Assert.Equal([new FieldChange("GoogleRating", "1.50", "1.5"), new FieldChange("orgname", null, "Example"), new FieldChange("City", "", " ")],
            FieldChanges.Between(record, ("GoogleRating", 1.5m), ("orgname", "Example"), ("OrgName", "Example"), ("City", " "), ("State", null)));
        // With a null record, every old value is null.
        Assert.Equal([new FieldChange("City", null, "York")], FieldChanges.Between(null!, ("City", "York")));
    }

    [Fact]
    public void ActorName_UsesTheAgentClaimOnly()
    {
        ClaimsPrincipal Caller(string value) => new(new ClaimsIdentity([new Claim("ApiCaller", value)]));

        // An ApiCaller claim starting with agents: takes precedence over the name passed in.
        Assert.Equal("agents:scout", ActorName.For(Caller("agents:scout"), "spoofed"));
        // The prefix check is case-sensitive: a claim starting with Agents: falls back to the
        // passed name.
        Assert.Equal("alice", ActorName.For(Caller("Agents:scout"), "alice"));
        Assert.Equal("alice", ActorName.For(new ClaimsPrincipal(new ClaimsIdentity()), "alice"));
        // A null principal falls back to the given name instead of throwing.
        Assert.Equal("alice", ActorName.For(null!, "alice"));
        Assert.True(ActorName.IsAgent("agents:scout"));
        Assert.False(ActorName.IsAgent("alice"));
    }
}
