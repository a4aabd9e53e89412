/*
 * Event carrying edited opportunity details; a null field means unchanged, since Apply keeps the
 * current value for nulls.
 */
using TELTATRO.CQRS.Core.Base;
using Newtonsoft.Json;

namespace TELTATRO.CRM.Core.Domain.Opportunity.Events;

public class OpportunityDetailsUpdated : DomainEvent
{
    public string? Name { get; set; }
    public string? Description { get; set; }
    [JsonProperty("HerbertNotes")]
    public string? AgentNotes { get; set; }
    public string? Source { get; set; }
    public string? SourceDetail { get; set; }
}
