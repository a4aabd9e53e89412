namespace TELTATRO.CRM.Core.Domain.Opportunity.Model.OpportunityParts;

/// <summary>
/// Human-readable labels for <see cref="DisqualificationReason"/> values, decoupled from the enum
/// member name.
/// </summary>
public static class DisqualificationReasonLabels
{
    /// <summary>Label for a reason.</summary>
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
    /// Label for a stored reason given by its enum name. Falls back to the raw value if the
    /// stored name isn't a known member, or to "Unspecified" when there is none.
    /// </summary>
    public static string ToLabel(string? storedReasonName) =>
        Enum.TryParse<DisqualificationReason>(storedReasonName, out var reason)
            ? reason.ToLabel()
            : storedReasonName ?? "Unspecified";
}
