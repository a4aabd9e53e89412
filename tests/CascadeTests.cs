/*
 * Checks the cascades that follow an archive or a disqualification: which related opportunities,
 * queued actions, commitments and sequences change state, and which must stay as they are. Helpers
 * create each aggregate under a fresh id, optionally move it one step further (approved or
 * fulfilled), and read back its status. Each test sends one triggering command, then compares a
 * fixed list of statuses in the order the ids were created. Sibling opportunities, other
 * companies, items in other states and a second tenant act as controls that must not change.
 */
using TELTATRO.CRM.Core.Domain.Account.Commands;
using TELTATRO.CRM.Core.Domain.ActionQueue.Commands;
using TELTATRO.CRM.Core.Domain.Commitment.Commands;
using TELTATRO.CRM.Core.Domain.Commitment.Model.CommitmentParts;
using TELTATRO.CRM.Core.Domain.Journey.Commands;
using TELTATRO.CRM.Core.Domain.Opportunity.Commands;
using TELTATRO.CRM.Core.Domain.Opportunity.Model.OpportunityParts;
using TELTATRO.CRM.Core.Model;

namespace TELTATRO.CRM.Core.Tests;

public class CascadeTests
{
    private readonly Crm _crm = new();
    private readonly Guid _company = Guid.NewGuid();

    /// <summary>
    /// The opportunity only references the company id, so the company aggregate does not have to
    /// exist yet.
    /// </summary>
    private async Task<Guid> Opportunity(Guid company, string tenant = Crm.Tenant)
    {
        var id = Guid.NewGuid();
        await _crm.Send(new CreateOpportunity { AggregateID = id, CompanyAggregateID = company, Name = "Deal" }, tenant);
        return id;
    }

    private async Task<Guid> Action(Guid opportunity, Guid? company = null, bool approved = false, string tenant = Crm.Tenant)
    {
        var id = Guid.NewGuid();
        // Passing Guid.Empty as the opportunity creates an action linked only through
        // CompanyAggregateID.
        await _crm.Send(new QueueAction { AggregateID = id, OpportunityAggregateID = opportunity, CompanyAggregateID = company }, tenant);
        if (approved) await _crm.Send(new ApproveAction { AggregateID = id }, tenant);
        return id;
    }

    private async Task<Guid> Commitment(Guid? opportunity, Guid? company = null, bool fulfilled = false)
    {
        var id = Guid.NewGuid();
        await _crm.Send(new CreateCommitment { AggregateID = id, OpportunityAggregateID = opportunity, CompanyAggregateID = company, Description = "Call", DeadlineAt = DateTime.UtcNow.AddDays(1) });
        if (fulfilled) await _crm.Send(new FulfillCommitment { AggregateID = id });
        return id;
    }

    private async Task<string> StatusOfAction(Guid id, string tenant = Crm.Tenant) => (await _crm.Row<QueuedAction>(id, tenant))!.Status!;

    private async Task<CommitmentStatus> StatusOfCommitment(Guid id) => (await _crm.Row<Commitment>(id))!.Status;

    [Fact]
    public async Task ArchiveAccount_ArchivesItsOpportunitiesAndCancelsItsPendingActionsAndActiveCommitments()
    {
        var other = Guid.NewGuid();
        var opp = await Opportunity(_company);
        var otherOpp = await Opportunity(other);
        var oppAction = await Action(opp);
        // These three actions belong to a company only, with no opportunity, and differ in company
        // and status.
        var companyAction = await Action(Guid.Empty, _company);
        var approvedCompanyAction = await Action(Guid.Empty, _company, approved: true);
        var otherCompanyAction = await Action(Guid.Empty, other);
        var companyCommitment = await Commitment(null, _company);
        var fulfilledCommitment = await Commitment(null, _company, fulfilled: true);
        var oppCommitment = await Commitment(opp, _company);
        // The same company id under a second tenant; archiving under the first tenant must leave
        // these untouched.
        var otherTenantOpp = await Opportunity(_company, "globex");
        var otherTenantAction = await Action(Guid.Empty, _company, tenant: "globex");

        // The account is created only after its opportunities, actions and commitments exist, so
        // the dependents already point at it before it is archived.
        await _crm.Send(new CreateNewOrganizationAccountWithContact { AggregateID = _company, OrgCode = "EXA" });
        // CreatedBy is an empty string rather than null, so Crm.Send's ??= leaves it as it is.
        await _crm.Send(new ArchiveAccount { AggregateID = _company, Reason = "Churned", CreatedBy = "" });

        Assert.True((await _crm.Row<OrganizationAccount>(_company))!.IsArchived);
        Assert.True((await _crm.Row<OpportunityRecord>(opp))!.IsArchived);
        Assert.False((await _crm.Row<OpportunityRecord>(otherOpp))!.IsArchived);
        // Only Pending actions are cancelled. The approved one stays Approved, and the action of
        // another company stays Pending.
        Assert.Equal(["Cancelled", "Cancelled", "Approved", "Pending"],
            [await StatusOfAction(oppAction), await StatusOfAction(companyAction), await StatusOfAction(approvedCompanyAction), await StatusOfAction(otherCompanyAction)]);
        // The fulfilled commitment keeps its status, while active ones linked to the company
        // directly or through its opportunity are cancelled.
        Assert.Equal([CommitmentStatus.Cancelled, CommitmentStatus.Fulfilled, CommitmentStatus.Cancelled],
            [await StatusOfCommitment(companyCommitment), await StatusOfCommitment(fulfilledCommitment), await StatusOfCommitment(oppCommitment)]);
        var cancelled = await _crm.Row<Commitment>(companyCommitment);
        Assert.Equal(("cascade", "Cascaded from company archive: Churned"), (cancelled!.CancelledBy, cancelled.CancelledReason));
        // This commitment is cancelled through the opportunity archive, so its reason places the
        // company reason inside the opportunity prefix.
        Assert.Equal("Cascaded from opportunity archive: Cascaded from company archive: Churned", (await _crm.Row<Commitment>(oppCommitment))!.CancelledReason);
        Assert.False((await _crm.Row<OpportunityRecord>(otherTenantOpp, "globex"))!.IsArchived);
        Assert.Equal("Pending", await StatusOfAction(otherTenantAction, "globex"));
    }

    [Fact]
    public async Task ArchiveOpportunity_CancelsOnlyItsOwnPendingActionsAndActiveCommitments()
    {
        var opp = await Opportunity(_company);
        var sibling = await Opportunity(_company);
        // This action is linked to both the opportunity and the company, and archiving the
        // opportunity still cancels it.
        var pending = await Action(opp, _company);
        var approved = await Action(opp, approved: true);
        var siblingAction = await Action(sibling);
        // The action and commitment linked only to the company stay as they are, because the
        // archive is of the opportunity and not of the company.
        var companyAction = await Action(Guid.Empty, _company);
        var active = await Commitment(opp);
        var fulfilled = await Commitment(opp, fulfilled: true);
        var companyCommitment = await Commitment(null, _company);

        await _crm.Send(new ArchiveOpportunity { AggregateID = opp, CreatedBy = "bob" });

        Assert.Equal(["Cancelled", "Approved", "Pending", "Pending"],
            [await StatusOfAction(pending), await StatusOfAction(approved), await StatusOfAction(siblingAction), await StatusOfAction(companyAction)]);
        // The user who archived the opportunity is recorded as the decider of the cancelled
        // action.
        Assert.Equal("bob", (await _crm.Row<QueuedAction>(pending))!.DecidedBy);
        Assert.Equal([CommitmentStatus.Cancelled, CommitmentStatus.Fulfilled, CommitmentStatus.Active],
            [await StatusOfCommitment(active), await StatusOfCommitment(fulfilled), await StatusOfCommitment(companyCommitment)]);
    }

    [Fact]
    public async Task Disqualify_PausesActiveSequencesAndCancelsPendingActionsOfThatOpportunity()
    {
        var opp = await Opportunity(_company);
        var sibling = await Opportunity(_company);
        Guid running = Guid.NewGuid(), cancelledJourney = Guid.NewGuid(), siblingJourney = Guid.NewGuid();
        await _crm.Send(new AssignSequence { AggregateID = running, OpportunityAggregateID = opp, TotalSteps = 3 });
        await _crm.Send(new AssignSequence { AggregateID = cancelledJourney, OpportunityAggregateID = opp, TotalSteps = 3 });
        // This journey is cancelled before the disqualify, so it must be skipped rather than
        // paused.
        await _crm.Send(new CancelSequence { AggregateID = cancelledJourney });
        await _crm.Send(new AssignSequence { AggregateID = siblingJourney, OpportunityAggregateID = sibling, TotalSteps = 3 });
        var pending = await Action(opp);
        var approved = await Action(opp, approved: true);
        var siblingAction = await Action(sibling);

        await _crm.Send(new DisqualifyOpportunity { AggregateID = opp, Reason = DisqualificationReason.NoBudget });

        Assert.Equal(["Paused", "Cancelled", "PendingDraft"], [
            (await _crm.Row<SequenceInstance>(running))!.StepStatus!,
            (await _crm.Row<SequenceInstance>(cancelledJourney))!.StepStatus!,
            (await _crm.Row<SequenceInstance>(siblingJourney))!.StepStatus!]);
        // The count of 3 fixes the cancelled journey's event history, so a pause event added by
        // the disqualify would show up here.
        Assert.Equal(3, await _crm.EventCount(cancelledJourney));
        Assert.Equal(["Cancelled", "Approved", "Pending"], [await StatusOfAction(pending), await StatusOfAction(approved), await StatusOfAction(siblingAction)]);
        // The disqualify named no actor, so the default CreatedBy that Crm.Send fills in becomes
        // the decider of the cancelled action.
        Assert.Equal("alice", (await _crm.Row<QueuedAction>(pending))!.DecidedBy);
    }
}
