namespace TELTATRO.CRM.Core.Model;

/// <summary>
/// One timeline entry, written by ActivityEventWriteHandler and AgentFieldAudit.
/// </summary>
public class ActivityEvent
{
    public Guid _id { get; set; }
    public Guid? CompanyAggregateID { get; set; }
    public Guid? OpportunityAggregateID { get; set; }
    public string? EventType { get; set; }
    public string? Summary { get; set; }
    public string? Detail { get; set; }
    public string? CreatedBy { get; set; }
    public DateTime DateCreated { get; set; }
}
