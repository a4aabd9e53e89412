/*
 * Data for one journey step, held in the journey's list and carried whole on the assignment and
 * insert events.
 */
namespace TELTATRO.CRM.Core.Domain.Journey.Model.JourneyParts;

/// <summary>
/// A step captured from the template at assignment time.
/// Full journey pre-loaded so the frontend has everything from day one.
/// </summary>
public class SequenceStep
{
    /// <summary>
    /// One-based; every step is renumbered by its position after a custom insert.
    /// </summary>
    public int StepNumber { get; set; }
    public string Name { get; set; } = "";
    public string ActionType { get; set; } = ""; // Email, Call, WhatsApp, etc.
    public string? Channel { get; set; }
    public string? WaitFor { get; set; } // e.g. "3 business days"
    public bool IsCustom { get; set; } // true = added by operator mid-journey
}
