namespace TELTATRO.CRM.Core.Model;

/// <summary>
/// Read-model row of a customer journey, keyed by the journey's aggregate ID. Written by
/// SequenceInstanceWriteHandler; Steps holds the step list as JSON.
/// </summary>
public class SequenceInstance
{
    public Guid _id { get; set; }
    public Guid OpportunityAggregateID { get; set; }
    public Guid? ContactID { get; set; }
    public int SequenceTemplateID { get; set; }
    public string? TemplateName { get; set; }
    public string? CustomNotes { get; set; }
    public int TotalSteps { get; set; }
    public int CurrentStep { get; set; }
    public string? StepStatus { get; set; }
    public string? Steps { get; set; }
    public int FollowUpCount { get; set; }
    public bool IsActive { get; set; }
    public DateTime DateCreated { get; set; }
    public DateTime DateUpdated { get; set; }
    public string? UpdatedBy { get; set; }
}
