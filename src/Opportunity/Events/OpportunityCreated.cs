/*
 * Event that starts an opportunity's history; Apply copies every field onto the aggregate,
 * including the initial Stage.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CRM.Core.Domain.Opportunity.Model.OpportunityParts;
using Newtonsoft.Json;

namespace TELTATRO.CRM.Core.Domain.Opportunity.Events;

public class OpportunityCreated : DomainEvent
{
    public Guid CompanyAggregateID { get; set; }
    public string Name { get; set; } = "";
    public string? Description { get; set; }
    public string? Source { get; set; }
    public string? SourceDetail { get; set; }
    /// <summary>
    /// AgentNotes is serialized under the JSON name given here, so stored events must use that name
    /// to bind.
    /// </summary>
    [JsonProperty("HerbertNotes")]
    public string? AgentNotes { get; set; }
    public OpportunityStage Stage { get; set; }
}
