using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TELTATRO.CRM.Core.Domain.Journey.Model.JourneyParts;

/// <summary>
/// Stored and sent as camel-case strings rather than numbers.
/// </summary>
[Description("Status of a contact's position in a sequence")]
[JsonConverter(typeof(StringEnumConverter))]
[CamelCaseText]
public enum SequenceStepStatus
{
    PendingSend,
    PendingDraft,
    Sent,
    FollowUpDue,
    Completed,
    Paused,
    Cancelled
}

/// <summary>
/// Carried on SequenceAdvanced to record why the step changed.
/// </summary>
[Description("What triggered the advance to the next step")]
[JsonConverter(typeof(StringEnumConverter))]
[CamelCaseText]
public enum SequenceAdvanceTrigger
{
    Manual,
    Automatic,
    ContactRequested,
    FollowUpExpired
}

/// <summary>
/// A single step within a sequence assignment. Stored with the journey,
/// not referenced from the template, because custom steps may be added.
/// </summary>
public class SequenceStep
{
    /// <summary>
    /// One-based and rewritten by InsertCustomStep, so the number describes the position within
    /// this journey only.
    /// </summary>
    public int StepNumber { get; set; }
    public string Name { get; set; } = "";
    public string ActionType { get; set; } = "";
    public string? Channel { get; set; }
    public string? WaitFor { get; set; }
    public bool IsCustom { get; set; }
}
