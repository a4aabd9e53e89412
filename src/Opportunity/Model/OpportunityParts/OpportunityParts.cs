using System;
using System.Collections.Generic;
using System.Linq;

namespace TELTATRO.CRM.Core.Domain.Opportunity.Model.OpportunityParts
{
    /// <summary>
    /// Human-readable labels for DisqualificationReason values — the single source
    /// of truth the UI binds to, so the dropdown never types capitalisation by hand.
    /// </summary>
    public static class DisqualificationReasonLabels
    {
        /// <summary>
        /// The fallback arm shows the enum name for any member added without a label, or for an
        /// out-of-range number.
        /// </summary>
        public static string ToLabel(this DisqualificationReason reason) => reason switch
        {
            DisqualificationReason.NotICP => "Not our ideal customer profile",
            DisqualificationReason.NoBudget => "No budget",
            DisqualificationReason.NoUrgency => "No urgency",
            DisqualificationReason.PreCommittedToOtherSolution => "Pre-committed to another solution",
            DisqualificationReason.Other => "Other",
            _ => reason.ToString()
        };

        /// <summary>
        /// Label for a raw stored enum name (e.g. RefEnriched.Reason) — tolerant of
        /// any value the enum no longer declares, which simply shows verbatim.
        /// </summary>
        public static string ToLabel(string storedReasonName) =>
            Enum.TryParse<DisqualificationReason>(storedReasonName, out var reason)
                ? reason.ToLabel()
                : storedReasonName ?? "Unspecified";
    }

    /// <summary>
    /// The Active-vs-Dormant split as data. Terminal stages are dormant;
    /// everything else is active. Kept beside the enum so a plain enum dependency
    /// cannot drift from these lists.
    /// </summary>
    public static class OpportunityStageGroups
    {
        /// <summary>
        /// Dormant: terminal stages. Disqualification is deliberately separate —
        /// it is captured and recorded as its own fact, never inferred from a stage.
        /// </summary>
        public static readonly IReadOnlySet<OpportunityStage> TerminalStages = new HashSet<OpportunityStage>
        {
            OpportunityStage.ClosedWon,
            OpportunityStage.ClosedLost,
            OpportunityStage.Disqualified
        };

        /// <summary>Derived, never stored: everything that is not terminal.</summary>
        public static readonly IReadOnlyList<OpportunityStage> ActiveStages =
            Enum.GetValues<OpportunityStage>().Where(s => !TerminalStages.Contains(s)).ToList();

        /// <summary>
        /// Whether a stage is active, taken from its STORED TEXT. Tolerant of values the
        /// enum no longer declares (e.g. PipelineStage, removed pre-go-live): anything
        /// undeclared cannot be a terminal stage, so it reads as active. Keeping that
        /// here means no reader has to scatter a private try/catch around the enum.
        /// </summary>
        public static bool IsActive(string storedStageName) =>
            !Enum.TryParse<OpportunityStage>(storedStageName ?? nameof(OpportunityStage.New), out var stage) ||
            !TerminalStages.Contains(stage);
    }
}
