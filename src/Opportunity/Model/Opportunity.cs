/*
 * Event-sourced opportunity aggregate: each Handle method checks a command against the current
 * state and yields at most one event, and the matching Apply method writes that event's data onto
 * the fields. Handlers never change fields themselves, so the state they check reflects only
 * events already applied. Stage moves follow a fixed path: ordinary stage changes cannot enter or
 * leave Disqualified, Disqualify enters it with a required reason, and Requalify leaves it for an
 * active stage. Every Apply ends with Touch, so DateUpdated and UpdatedBy follow the latest
 * applied event.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CQRS.Core.CQRS;
using TELTATRO.CQRS.Core.Exceptions;
using TELTATRO.CRM.Core.Domain.Account.Model.AccountParts;
using TELTATRO.CRM.Core.Domain.Opportunity.Commands;
using TELTATRO.CRM.Core.Domain.Opportunity.Events;
using TELTATRO.CRM.Core.Domain.Opportunity.Model.OpportunityParts;

namespace TELTATRO.CRM.Core.Domain.Opportunity.Model;

public class Opportunity : Aggregate,
    IHandleCommand<CreateOpportunity>, IHandleCommand<UpdateOpportunityStage>,
    IHandleCommand<UpdateOpportunityScores>, IHandleCommand<UpdateOpportunityDetails>,
    IHandleCommand<ArchiveOpportunity>, IHandleCommand<DisqualifyOpportunity>,
    IHandleCommand<RequalifyOpportunity>,
    IApplyEvent<OpportunityCreated>, IApplyEvent<OpportunityStageChanged>,
    IApplyEvent<OpportunityScoresUpdated>, IApplyEvent<OpportunityDetailsUpdated>,
    IApplyEvent<OpportunityArchived>, IApplyEvent<OpportunityDisqualified>,
    IApplyEvent<OpportunityRequalified>
{
    public Guid CompanyAggregateID { get; set; }
    public string Name { get; set; } = "";
    public string? Description { get; set; }
    public OpportunityStage Stage { get; set; }
    /// <summary>
    /// Scores are nullable bytes, so 0 to 255 or unset; among these handlers only the scores update
    /// sets them, and it cannot set them back to null.
    /// </summary>
    public byte? WorkstreamScore { get; set; }
    public byte? B380Score { get; set; }
    public Recommendation? Recommendation { get; set; }
    public string? Source { get; set; }
    public string? SourceDetail { get; set; }
    public string? AgentNotes { get; set; }
    public bool IsArchived { get; set; }

    /// <summary>
    /// Through these events the reason and note are set by a disqualification and cleared by a
    /// requalification, so they are null whenever Stage is not Disqualified.
    /// </summary>
    public DisqualificationReason? DisqualificationReason { get; set; }
    public string? DisqualificationNote { get; set; }

    public DateTime DateCreated { get; set; }
    public string? CreatedBy { get; set; }
    public DateTime DateUpdated { get; set; }
    public string? UpdatedBy { get; set; }

    // ── Command handling ────────────────────────────────────────────────

    public IEnumerable<DomainEvent> Handle(CreateOpportunity c)
    {
        // Every opportunity starts at New whatever the caller sends, and the event gets a fresh
        // ID.
        yield return new OpportunityCreated
        {
            ID = Guid.NewGuid(), AggregateID = c.AggregateID, Created = DateTime.UtcNow, CreatedBy = c.CreatedBy,
            CompanyAggregateID = c.CompanyAggregateID, Name = c.Name, Description = c.Description,
            Source = c.Source, SourceDetail = c.SourceDetail, AgentNotes = c.AgentNotes,
            Stage = OpportunityStage.New
        };
    }

    public IEnumerable<DomainEvent> Handle(UpdateOpportunityStage c)
    {
        // Disqualification is a distinct, reasoned act — not a plain stage change.
        if (c.NewStage == OpportunityStage.Disqualified)
            throw new DomainCommandException(c, "Use Disqualify to disqualify an opportunity — it requires a reason.");

        // Leaving Disqualified must go through Requalify, which checks for an active target; any
        // other current stage, ClosedWon and ClosedLost included, may move to any non-disqualified
        // stage here.
        if (Stage == OpportunityStage.Disqualified)
            throw new DomainCommandException(c, "This opportunity is disqualified. Requalify it to return it to an active stage.");

        // PreviousStage is read before Apply runs, so a move from New records New here and the
        // requested stage in NewStage.
        yield return new OpportunityStageChanged
        {
            ID = Guid.NewGuid(), AggregateID = c.AggregateID, Created = DateTime.UtcNow, CreatedBy = c.CreatedBy,
            PreviousStage = Stage, NewStage = c.NewStage, Reason = c.Reason
        };
    }

    public IEnumerable<DomainEvent> Handle(UpdateOpportunityScores c)
    {
        // At least one of the three must be supplied; a command with all three null is rejected
        // instead of producing an empty event.
        if (c.WorkstreamScore == null && c.B380Score == null && c.Recommendation == null)
            throw new DomainCommandException(c, "Nothing to change: supply a workstream score, B380 score or recommendation.");

        // Unsupplied values are filled from current state, so the event holds the full set: with
        // WorkstreamScore 7, B380Score null and a command giving only B380Score 40, the event
        // carries 7 and 40.
        yield return new OpportunityScoresUpdated
        {
            ID = Guid.NewGuid(), AggregateID = c.AggregateID, Created = DateTime.UtcNow, CreatedBy = c.CreatedBy,
            WorkstreamScore = c.WorkstreamScore ?? WorkstreamScore,
            B380Score = c.B380Score ?? B380Score,
            Recommendation = c.Recommendation ?? Recommendation
        };
    }

    public IEnumerable<DomainEvent> Handle(UpdateOpportunityDetails c)
    {
        // Nulls pass straight into the event, and Apply treats a null as keeping the current
        // value, so this command can change fields but never clear one to null.
        yield return new OpportunityDetailsUpdated
        {
            ID = Guid.NewGuid(), AggregateID = c.AggregateID, Created = DateTime.UtcNow, CreatedBy = c.CreatedBy,
            Name = c.Name, Description = c.Description, AgentNotes = c.AgentNotes,
            Source = c.Source, SourceDetail = c.SourceDetail
        };
    }

    public IEnumerable<DomainEvent> Handle(ArchiveOpportunity c)
    {
        // Archiving twice yields no event and no error; no event here sets IsArchived back to
        // false.
        if (IsArchived) yield break;
        yield return new OpportunityArchived
        {
            ID = Guid.NewGuid(), AggregateID = c.AggregateID, Created = DateTime.UtcNow, CreatedBy = c.CreatedBy,
            Reason = c.Reason
        };
    }

    public IEnumerable<DomainEvent> Handle(DisqualifyOpportunity c)
    {
        // The pattern rejects both a null reason and a number cast to the enum that names no
        // member, such as (DisqualificationReason)99, and binds the checked value to reason.
        if (c.Reason is not { } reason || !Enum.IsDefined(reason))
            throw new DomainCommandException(c, "A disqualification reason is required.");

        if (Stage == OpportunityStage.Disqualified)
            throw new DomainCommandException(c, "This opportunity is already disqualified.");

        // ClosedLost is not blocked, so a lost opportunity can still be disqualified.
        if (Stage == OpportunityStage.ClosedWon)
            throw new DomainCommandException(c, "A won opportunity cannot be disqualified.");

        // A blank or whitespace-only note becomes null and others are trimmed; this event reuses
        // the command's ID rather than a new Guid.
        yield return new OpportunityDisqualified
        {
            ID = c.ID, AggregateID = c.AggregateID, Created = DateTime.UtcNow, CreatedBy = c.CreatedBy,
            PreviousStage = Stage, Reason = reason,
            Note = string.IsNullOrWhiteSpace(c.Note) ? null : c.Note.Trim()
        };
    }

    public IEnumerable<DomainEvent> Handle(RequalifyOpportunity c)
    {
        if (Stage != OpportunityStage.Disqualified)
            throw new DomainCommandException(c, "Only a disqualified opportunity can be requalified.");

        // ActiveStages is every enum value except ClosedWon, ClosedLost and Disqualified, so
        // requalifying straight into a closed outcome is refused.
        if (!OpportunityStageGroups.ActiveStages.Contains(c.ReturnToStage))
            throw new DomainCommandException(c, $"Requalify must return the opportunity to an active stage; {c.ReturnToStage} is not one.");

        yield return new OpportunityRequalified
        {
            ID = c.ID, AggregateID = c.AggregateID, Created = DateTime.UtcNow, CreatedBy = c.CreatedBy,
            ReturnedToStage = c.ReturnToStage
        };
    }

    // ── Event application ───────────────────────────────────────────────

    public void Apply(OpportunityCreated e)
    {
        CompanyAggregateID = e.CompanyAggregateID;
        Name = e.Name;
        Description = e.Description;
        Stage = e.Stage;
        Source = e.Source;
        SourceDetail = e.SourceDetail;
        AgentNotes = e.AgentNotes;
        // Timestamps come from the event, not the clock, so replaying the stream rebuilds the same
        // values.
        DateCreated = e.Created;
        CreatedBy = e.CreatedBy;
        Touch(e);
    }

    public void Apply(OpportunityStageChanged e)
    {
        Stage = e.NewStage;
        Touch(e);
    }

    public void Apply(OpportunityScoresUpdated e)
    {
        // All three are overwritten; the handler already filled unsupplied ones with the prior
        // values, so those stay as they were.
        WorkstreamScore = e.WorkstreamScore;
        B380Score = e.B380Score;
        Recommendation = e.Recommendation;
        Touch(e);
    }

    public void Apply(OpportunityDetailsUpdated e)
    {
        // A null in the event keeps the stored value, while an empty string does replace it.
        Name = e.Name ?? Name;
        Description = e.Description ?? Description;
        AgentNotes = e.AgentNotes ?? AgentNotes;
        Source = e.Source ?? Source;
        SourceDetail = e.SourceDetail ?? SourceDetail;
        Touch(e);
    }

    public void Apply(OpportunityArchived e)
    {
        IsArchived = true;
        Touch(e);
    }

    public void Apply(OpportunityDisqualified e)
    {
        // The event's PreviousStage is not stored on the aggregate, so the stage to return to on
        // requalification comes only from the caller.
        Stage = OpportunityStage.Disqualified;
        DisqualificationReason = e.Reason;
        DisqualificationNote = e.Note;
        Touch(e);
    }

    public void Apply(OpportunityRequalified e)
    {
        Stage = e.ReturnedToStage;
        DisqualificationReason = null;
        DisqualificationNote = null;
        Touch(e);
    }

    /// <summary>
    /// Called last by every Apply, so the audit fields track the newest event, during replay as
    /// well.
    /// </summary>
    private void Touch(DomainEvent e)
    {
        DateUpdated = e.Created;
        UpdatedBy = e.CreatedBy;
    }
}
