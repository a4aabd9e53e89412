using System;
using System.Collections.Generic;
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CQRS.Core.CQRS;
using TELTATRO.CQRS.Core.Exceptions;
using TELTATRO.CRM.Core.Domain.Opportunity.Commands;
using TELTATRO.CRM.Core.Domain.Opportunity.Events;
using OpportunityParts = TELTATRO.CRM.Core.Domain.Opportunity.Model.OpportunityParts;
using AccountParts = TELTATRO.CRM.Core.Domain.Account.Model.AccountParts;

namespace TELTATRO.CRM.Core.Domain.Opportunity.Model
{
    /// <summary>
    /// Stage rules: Disqualified is entered only through DisqualifyOpportunity and left only
    /// through RequalifyOpportunity; UpdateOpportunityStage refuses both directions.
    /// </summary>
    public class Opportunity :
        Aggregate,
        IHandleCommand<CreateOpportunity>,
        IHandleCommand<UpdateOpportunityStage>,
        IHandleCommand<UpdateOpportunityScores>,
        IHandleCommand<UpdateOpportunityDetails>,
        IHandleCommand<ArchiveOpportunity>,
        IHandleCommand<DisqualifyOpportunity>,
        IHandleCommand<RequalifyOpportunity>,
        IApplyEvent<OpportunityCreated>,
        IApplyEvent<OpportunityStageChanged>,
        IApplyEvent<OpportunityScoresUpdated>,
        IApplyEvent<OpportunityDetailsUpdated>,
        IApplyEvent<OpportunityArchived>,
        IApplyEvent<OpportunityDisqualified>,
        IApplyEvent<OpportunityRequalified>
    {
        public Guid CompanyAggregateID { get; set; }
        public string Name { get; set; } = "";
        public string Description { get; set; }
        public OpportunityParts.OpportunityStage Stage { get; set; }
        public byte? WorkstreamScore { get; set; }
        public byte? B380Score { get; set; }
        public AccountParts.Recommendation? Recommendation { get; set; }
        public string Source { get; set; }
        public string SourceDetail { get; set; }
        public string AgentNotes { get; set; }
        public bool IsArchived { get; set; }
        public OpportunityParts.DisqualificationReason? DisqualificationReason { get; set; }
        public string DisqualificationNote { get; set; }

        public DateTime DateCreated { get; set; }
        public string CreatedBy { get; set; }
        public DateTime DateUpdated { get; set; }
        public string UpdatedBy { get; set; }

        public Opportunity() { }

        // ── Command Handlers ──────────────────────────────────────

        public IEnumerable<DomainEvent> Handle(CreateOpportunity c)
        {
            // New opportunities always start at New; the command carries no stage, so the caller
            // cannot pick one.
            yield return new OpportunityCreated
            {
                ID = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created = DateTime.UtcNow,
                CreatedBy = c.CreatedBy,
                CompanyAggregateID = c.CompanyAggregateID,
                Name = c.Name,
                Description = c.Description,
                Source = c.Source,
                SourceDetail = c.SourceDetail,
                AgentNotes = c.AgentNotes,
                Stage = OpportunityParts.OpportunityStage.New
            };
        }

        /// <summary>
        /// This handler checks only the Disqualified cases; moving to the same stage, or out of
        /// ClosedWon or ClosedLost, is allowed.
        /// </summary>
        public IEnumerable<DomainEvent> Handle(UpdateOpportunityStage c)
        {
            // Disqualification goes through the dedicated Disqualify command so the reason is captured.
            if (c.NewStage == OpportunityParts.OpportunityStage.Disqualified)
            {
                throw new DomainCommandException(c, "Use Disqualify to disqualify an opportunity — it requires a reason.");
            }

            // A disqualified opportunity must be requalified back to an active stage first.
            if (Stage == OpportunityParts.OpportunityStage.Disqualified)
            {
                throw new DomainCommandException(c, "This opportunity is disqualified. Requalify it to return it to an active stage.");
            }

            // PreviousStage records the stage before the event is applied, because Stage changes
            // only when the applier runs.
            yield return new OpportunityStageChanged
            {
                ID = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created = DateTime.UtcNow,
                CreatedBy = c.CreatedBy,
                PreviousStage = Stage,
                NewStage = c.NewStage,
                Reason = c.Reason
            };
        }

        public IEnumerable<DomainEvent> Handle(UpdateOpportunityScores c)
        {
            // Scores are replaced as a set: a null in the command clears the stored score, unlike
            // the null-keeping details update.
            yield return new OpportunityScoresUpdated
            {
                ID = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created = DateTime.UtcNow,
                CreatedBy = c.CreatedBy,
                WorkstreamScore = c.WorkstreamScore,
                B380Score = c.B380Score,
                Recommendation = c.Recommendation
            };
        }

        public IEnumerable<DomainEvent> Handle(UpdateOpportunityDetails c)
        {
            yield return new OpportunityDetailsUpdated
            {
                ID = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created = DateTime.UtcNow,
                CreatedBy = c.CreatedBy,
                Name = c.Name,
                Description = c.Description,
                AgentNotes = c.AgentNotes,
                Source = c.Source,
                SourceDetail = c.SourceDetail
            };
        }

        public IEnumerable<DomainEvent> Handle(ArchiveOpportunity c)
        {
            // A second archive emits nothing, so the archived event occurs once and replay never
            // moves DateUpdated twice.
            if (IsArchived)
            {
                yield break; // idempotent — already archived
            }

            yield return new OpportunityArchived
            {
                ID = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created = DateTime.UtcNow,
                CreatedBy = c.CreatedBy,
                Reason = c.Reason
            };
        }

        public IEnumerable<DomainEvent> Handle(DisqualifyOpportunity c)
        {
            // The IsDefined check rejects a number cast into the enum that names no member, e.g.
            // (DisqualificationReason)999 is refused just like null.
            if (c.Reason is null || !Enum.IsDefined(typeof(OpportunityParts.DisqualificationReason), c.Reason.Value))
            {
                throw new DomainCommandException(c, "A disqualification reason is required.");
            }

            if (Stage == OpportunityParts.OpportunityStage.Disqualified)
            {
                throw new DomainCommandException(c, "This opportunity is already disqualified.");
            }

            // ClosedLost can still be disqualified; only ClosedWon is protected.
            if (Stage == OpportunityParts.OpportunityStage.ClosedWon)
            {
                throw new DomainCommandException(c, "A won opportunity cannot be disqualified.");
            }

            // The event ID is the command ID rather than a new Guid, unlike most handlers here.
            yield return new OpportunityDisqualified
            {
                ID = c.ID,
                AggregateID = c.AggregateID,
                Created = DateTime.UtcNow,
                CreatedBy = c.CreatedBy,
                PreviousStage = Stage,
                Reason = c.Reason.Value,
                Note = string.IsNullOrWhiteSpace(c.Note) ? null : c.Note.Trim()
            };
        }

        public IEnumerable<DomainEvent> Handle(RequalifyOpportunity c)
        {
            if (Stage != OpportunityParts.OpportunityStage.Disqualified)
            {
                throw new DomainCommandException(c, "Only a disqualified opportunity can be requalified.");
            }

            // ActiveStages excludes every terminal stage, so requalifying straight to ClosedWon or
            // ClosedLost is refused too.
            if (!OpportunityParts.OpportunityStageGroups.ActiveStages.Contains(c.ReturnToStage))
            {
                throw new DomainCommandException(c, $"Requalify must return the opportunity to an active stage; {c.ReturnToStage} is not one.");
            }

            yield return new OpportunityRequalified
            {
                ID = c.ID,
                AggregateID = c.AggregateID,
                Created = DateTime.UtcNow,
                CreatedBy = c.CreatedBy,
                ReturnedToStage = c.ReturnToStage
            };
        }

        // ── Event Appliers ────────────────────────────────────────

        public void Apply(OpportunityCreated e)
        {
            CompanyAggregateID = e.CompanyAggregateID;
            Name = e.Name;
            Description = e.Description;
            Stage = e.Stage;
            Source = e.Source;
            SourceDetail = e.SourceDetail;
            AgentNotes = e.AgentNotes;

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
            WorkstreamScore = e.WorkstreamScore;
            B380Score = e.B380Score;
            Recommendation = e.Recommendation;
            Touch(e);
        }

        /// <summary>
        /// Null means "leave unchanged" here, so a field can be changed but never cleared back to
        /// null by this event.
        /// </summary>
        public void Apply(OpportunityDetailsUpdated e)
        {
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
            // Stage is set from the constant, not from the event, since the event carries only
            // PreviousStage.
            Stage = OpportunityParts.OpportunityStage.Disqualified;
            DisqualificationReason = e.Reason;
            DisqualificationNote = e.Note;
            Touch(e);
        }

        public void Apply(OpportunityRequalified e)
        {
            // Reason and note are cleared so a requalified opportunity carries no stale
            // disqualification data.
            Stage = e.ReturnedToStage;
            DisqualificationReason = null;
            DisqualificationNote = null;
            Touch(e);
        }

        /// <summary>
        /// Audit fields come from the event, not the clock, so replaying the stream gives the same
        /// DateUpdated every time.
        /// </summary>
        private void Touch(DomainEvent e)
        {
            DateUpdated = e.Created;
            UpdatedBy = e.CreatedBy;
        }
    }
}
