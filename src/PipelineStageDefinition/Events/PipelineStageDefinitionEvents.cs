/*
 * Defines the events recorded for a pipeline stage definition, one for each command, each carrying
 * the same fields as the command it matches.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CRM.Core.Domain.PipelineStageDefinition.Model.PipelineStageDefinitionParts;

namespace TELTATRO.CRM.Core.Domain.PipelineStageDefinition.Events
{
    public class PipelineStageDefinitionCreated : DomainEvent
    {
        public string? Name { get; set; }
        public int SequenceOrder { get; set; }
        public int? TimeoutHours { get; set; }
        public ChannelType? AdvancesOn { get; set; }
        public int? MaxDaysInStage { get; set; }
        public string? EgressClassification { get; set; }
    }

    /// <summary>
    /// Carries the full field set, like UpdatePipelineStageDefinition, rather than only the fields
    /// that changed.
    /// </summary>
    public class PipelineStageDefinitionUpdated : DomainEvent
    {
        public string? Name { get; set; }
        public int SequenceOrder { get; set; }
        public int? TimeoutHours { get; set; }
        public ChannelType? AdvancesOn { get; set; }
        public int? MaxDaysInStage { get; set; }
        public string? EgressClassification { get; set; }
    }

    /// <summary>
    /// Reason is recorded on the event only; the aggregate keeps just IsActive.
    /// </summary>
    public class PipelineStageDefinitionArchived : DomainEvent
    {
        public string? Reason { get; set; }
    }
}
