namespace TELTATRO.CRM.Core.Model;

/// <summary>
/// Read-model row of a queued action, keyed by the action's aggregate ID. Written by
/// QueuedActionWriteHandler; Status is Pending, Approved, Rejected, Executed or Cancelled.
/// </summary>
public class QueuedAction
{
    public Guid _id { get; set; }
    /// <summary>Guid.Empty for a company-level action.</summary>
    public Guid OpportunityAggregateID { get; set; }
    public Guid? CompanyAggregateID { get; set; }
    public string? CompanyCode { get; set; }
    public Guid? ContactID { get; set; }
    public string? ActionType { get; set; }
    public string? Priority { get; set; }
    public string? Status { get; set; }
    public string? Title { get; set; }
    public string? Payload { get; set; }
    public string? AgentReasoning { get; set; }
    public int? SequenceStepID { get; set; }
    public bool AutoExecute { get; set; }
    public decimal? Score { get; set; }
    public DateTime? DecidedAt { get; set; }
    public string? DecidedBy { get; set; }
    public DateTime? ExecutedAt { get; set; }
    public DateTime DateCreated { get; set; }
    public string? UpdatedBy { get; set; }
}
