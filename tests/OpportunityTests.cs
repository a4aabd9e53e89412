/*
 * Tests for the opportunity aggregate, driven end to end through a shared Crm harness: each test
 * sends commands, then checks the state rebuilt by Load, the projected OpportunityRecord row, or
 * the event count. The tests cover field updates, stage rules, the disqualify/requalify cycle and
 * the static stage-group and reason-label helpers. Refused asserts that a command fails with the
 * given exception type.
 */
using TELTATRO.CQRS.Core.Exceptions;
using TELTATRO.CRM.Core.Domain.Account.Model.AccountParts;
using TELTATRO.CRM.Core.Domain.Opportunity.Commands;
using TELTATRO.CRM.Core.Domain.Opportunity.Model;
using TELTATRO.CRM.Core.Domain.Opportunity.Model.OpportunityParts;
using TELTATRO.CRM.Core.Model;

namespace TELTATRO.CRM.Core.Tests;

public class OpportunityTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets a fresh Crm and new ids, and
    /// no state is shared between tests.
    /// </summary>
    private readonly Crm _crm = new();
    private readonly Guid _id = Guid.NewGuid();
    private readonly Guid _company = Guid.NewGuid();

    /// <summary>
    /// Every test starts from this opportunity, and later commands target the same _id.
    /// </summary>
    private Task Create() => _crm.Send(new CreateOpportunity { AggregateID = _id, CompanyAggregateID = _company, Name = "Renewal", Source = "web" });

    [Fact]
    public async Task CreateStageScoresDetailsArchive()
    {
        await Create();
        await _crm.Send(new UpdateOpportunityStage { AggregateID = _id, NewStage = OpportunityStage.Qualified });
        await _crm.Send(new UpdateOpportunityScores { AggregateID = _id, WorkstreamScore = 7 });
        await _crm.Send(new UpdateOpportunityScores { AggregateID = _id, B380Score = 40 });
        await _crm.Send(new UpdateOpportunityDetails { AggregateID = _id, Description = "Annual", Source = null, CreatedBy = "bob" });
        // Checks the projected row before archiving, so the later true value shows that the
        // archive reached the projection.
        Assert.False((await _crm.Row<OpportunityRecord>(_id))!.IsArchived);
        await _crm.Send(new ArchiveOpportunity { AggregateID = _id });
        // The repeated archive is accepted without an error.
        await _crm.Send(new ArchiveOpportunity { AggregateID = _id });

        var opp = await _crm.Load<Opportunity>(_id);
        // The asserted values show how partial updates merge: the second scores command leaves
        // WorkstreamScore at 7. The null Source in the details command keeps "web".
        Assert.Equal((_company, "Renewal", "Annual", "web", OpportunityStage.Qualified, (byte?)7, (byte?)40, true, "alice"),
            (opp.CompanyAggregateID, opp.Name, opp.Description, opp.Source, opp.Stage, opp.WorkstreamScore, opp.B380Score, opp.IsArchived, opp.UpdatedBy));
        // Six events come from the create, stage, two scores, details and first archive commands,
        // so the second archive adds no event.
        Assert.Equal(6, await _crm.EventCount(_id));
        var record = await _crm.Row<OpportunityRecord>(_id);
        Assert.Equal((_company, true), (record!.CompanyAggregateID, record.IsArchived));
    }

    [Fact]
    public async Task StageChanges_CannotEnterOrLeaveDisqualified()
    {
        await Create();
        // Disqualified can't be reached through a stage update; only DisqualifyOpportunity sets
        // it. Once disqualified, a plain stage change is refused too.
        await _crm.Refused<DomainCommandException>(new UpdateOpportunityStage { AggregateID = _id, NewStage = OpportunityStage.Disqualified });
        await _crm.Send(new DisqualifyOpportunity { AggregateID = _id, Reason = DisqualificationReason.NotICP });
        await _crm.Refused<DomainCommandException>(new UpdateOpportunityStage { AggregateID = _id, NewStage = OpportunityStage.Qualified });
    }

    [Fact]
    public async Task Scores_NothingToChangeIsRefused()
    {
        await Create();
        // A scores command with every score unset is refused as having nothing to change. Setting
        // only Recommendation is enough to succeed.
        await _crm.Refused<DomainCommandException>(new UpdateOpportunityScores { AggregateID = _id });
        await _crm.Send(new UpdateOpportunityScores { AggregateID = _id, Recommendation = Recommendation.No });
        Assert.Equal(Recommendation.No, (await _crm.Load<Opportunity>(_id)).Recommendation);
    }

    [Fact]
    public async Task DisqualifyAndRequalify()
    {
        await Create();
        await _crm.Send(new UpdateOpportunityStage { AggregateID = _id, NewStage = OpportunityStage.MeetingScheduled });
        await _crm.Send(new DisqualifyOpportunity { AggregateID = _id, Reason = DisqualificationReason.NoBudget, Note = "  next year " });
        var opp = await _crm.Load<Opportunity>(_id);
        // The note "  next year " is stored trimmed as "next year".
        Assert.Equal((OpportunityStage.Disqualified, DisqualificationReason.NoBudget, "next year"), (opp.Stage, opp.DisqualificationReason, opp.DisqualificationNote));

        await _crm.Send(new RequalifyOpportunity { AggregateID = _id, ReturnToStage = OpportunityStage.Nurture });
        opp = await _crm.Load<Opportunity>(_id);
        // Requalifying moves to the requested stage and clears both the reason and the note.
        Assert.Equal((OpportunityStage.Nurture, null, null), (opp.Stage, opp.DisqualificationReason, opp.DisqualificationNote));
    }

    [Fact]
    public async Task Disqualify_RefusesMissingOrUndefinedReasonRepeatsAndWonOpportunities()
    {
        await Create();
        await _crm.Refused<DomainCommandException>(new DisqualifyOpportunity { AggregateID = _id });
        // A cast value outside the defined enum members is refused just like a missing reason.
        await _crm.Refused<DomainCommandException>(new DisqualifyOpportunity { AggregateID = _id, Reason = (DisqualificationReason)99 });
        await _crm.Send(new DisqualifyOpportunity { AggregateID = _id, Reason = DisqualificationReason.Other, Note = "  " });
        // A note made only of whitespace is stored as null rather than as an empty string.
        Assert.Null((await _crm.Load<Opportunity>(_id)).DisqualificationNote);
        // Disqualifying an opportunity that is already disqualified is refused.
        await _crm.Refused<DomainCommandException>(new DisqualifyOpportunity { AggregateID = _id, Reason = DisqualificationReason.Other });

        await _crm.Send(new RequalifyOpportunity { AggregateID = _id, ReturnToStage = OpportunityStage.Qualified });
        await _crm.Send(new UpdateOpportunityStage { AggregateID = _id, NewStage = OpportunityStage.ClosedWon });
        // A ClosedWon opportunity can't be disqualified, but after moving to ClosedLost the same
        // command succeeds.
        await _crm.Refused<DomainCommandException>(new DisqualifyOpportunity { AggregateID = _id, Reason = DisqualificationReason.Other });
        await _crm.Send(new UpdateOpportunityStage { AggregateID = _id, NewStage = OpportunityStage.ClosedLost });
        await _crm.Send(new DisqualifyOpportunity { AggregateID = _id, Reason = DisqualificationReason.Other });
    }

    [Fact]
    public async Task Requalify_OnlyFromDisqualifiedToAnActiveStage()
    {
        await Create();
        // Requalify is refused unless the opportunity is currently disqualified.
        await _crm.Refused<DomainCommandException>(new RequalifyOpportunity { AggregateID = _id, ReturnToStage = OpportunityStage.Qualified });
        await _crm.Send(new DisqualifyOpportunity { AggregateID = _id, Reason = DisqualificationReason.NoUrgency });
        // The return stage must be an active stage, so neither a closed stage nor Disqualified
        // itself is accepted.
        await _crm.Refused<DomainCommandException>(new RequalifyOpportunity { AggregateID = _id, ReturnToStage = OpportunityStage.ClosedWon });
        await _crm.Refused<DomainCommandException>(new RequalifyOpportunity { AggregateID = _id, ReturnToStage = OpportunityStage.Disqualified });
    }

    [Fact]
    public void StageGroupsAndReasonLabels()
    {
        // ActiveStages holds ten stages; it includes Stale and excludes ClosedLost.
        Assert.Equal(10, OpportunityStageGroups.ActiveStages.Count);
        Assert.DoesNotContain(OpportunityStage.ClosedLost, OpportunityStageGroups.ActiveStages);
        Assert.Contains(OpportunityStage.Stale, OpportunityStageGroups.ActiveStages);
        Assert.True(OpportunityStageGroups.IsActive("Replied"));
        Assert.False(OpportunityStageGroups.IsActive("ClosedWon"));
        Assert.False(OpportunityStageGroups.IsActive("Disqualified"));
        // The string overload treats a name that isn't a stage, and null, as active, so only the
        // listed non-active names return false.
        Assert.True(OpportunityStageGroups.IsActive("PipelineStage"));
        Assert.True(OpportunityStageGroups.IsActive(null));

        Assert.Equal("Pre-committed to another solution", DisqualificationReason.PreCommittedToOtherSolution.ToLabel());
        // ToLabel falls back to the number for an undefined enum value, to the raw text for an
        // unknown name, and to "Unspecified" for null.
        Assert.Equal("99", ((DisqualificationReason)99).ToLabel());
        Assert.Equal("No budget", DisqualificationReasonLabels.ToLabel("NoBudget"));
        Assert.Equal("Retired", DisqualificationReasonLabels.ToLabel("Retired"));
        Assert.Equal("Unspecified", DisqualificationReasonLabels.ToLabel((string?)null));
    }
}
