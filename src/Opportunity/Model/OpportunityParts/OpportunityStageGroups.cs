namespace TELTATRO.CRM.Core.Domain.Opportunity.Model.OpportunityParts;

/// <summary>
/// Classification of opportunity stages into <b>Active</b> (the pipeline) vs <b>Terminal</b>
/// (an outcome — won, lost or disqualified).
/// </summary>
public static class OpportunityStageGroups
{
    /// <summary>Whether a stored stage (by enum name) is part of the active pipeline. Unknown / blank is active.</summary>
    public static bool IsActive(string? storedStageName) =>
        !Enum.TryParse<OpportunityStage>(storedStageName ?? OpportunityStage.New.ToString(), out var stage) ||
        !TerminalStages.Contains(stage);

    /// <summary>Terminal outcomes — opportunities that have left the active pipeline.</summary>
    public static readonly IReadOnlySet<OpportunityStage> TerminalStages = new HashSet<OpportunityStage>
    {
        OpportunityStage.ClosedWon,
        OpportunityStage.ClosedLost,
        OpportunityStage.Disqualified
    };

    /// <summary>Active pipeline stages — every stage that is not terminal.</summary>
    public static readonly IReadOnlyList<OpportunityStage> ActiveStages = Enum.GetValues<OpportunityStage>()
        .Where(s => !TerminalStages.Contains(s))
        .ToList();
}
