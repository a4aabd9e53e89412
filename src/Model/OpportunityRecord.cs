namespace TELTATRO.CRM.Core.Model;

/// <summary>
/// Read-model row of an opportunity, keyed by the opportunity's aggregate ID. Written by
/// OpportunityRecordWriteHandler and read by the archive cascade.
/// </summary>
public class OpportunityRecord
{
    public Guid _id { get; set; }
    public Guid CompanyAggregateID { get; set; }
    public bool IsArchived { get; set; }
}
