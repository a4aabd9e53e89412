/*
 * Defines the commands that create, fully replace and archive a pipeline stage definition; create
 * and update carry the same six fields, while archive carries only a reason.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CRM.Core.Domain.PipelineStageDefinition.Model.PipelineStageDefinitionParts;

namespace TELTATRO.CRM.Core.Domain.PipelineStageDefinition.Commands
{
    public class CreatePipelineStageDefinition : DomainCommand
    {
        public string? Name { get; set; }
        /// <summary>
        /// SequenceOrder is not nullable, so an update always sends a value, 0 when the caller sets
        /// none, and that value replaces the stored one.
        /// </summary>
        public int SequenceOrder { get; set; }
        public int? TimeoutHours { get; set; }
        /// <summary>
        /// ChannelType has the single member InboundTraction, so AdvancesOn is either that member
        /// or null.
        /// </summary>
        public ChannelType? AdvancesOn { get; set; }
        public int? MaxDaysInStage { get; set; }
        public string? EgressClassification { get; set; }
    }

    /// <summary>
    /// A full replacement: every field, null included, replaces the stored one.
    /// </summary>
    public class UpdatePipelineStageDefinition : DomainCommand
    {
        public string? Name { get; set; }
        public int SequenceOrder { get; set; }
        public int? TimeoutHours { get; set; }
        public ChannelType? AdvancesOn { get; set; }
        public int? MaxDaysInStage { get; set; }
        public string? EgressClassification { get; set; }
    }

    public class ArchivePipelineStageDefinition : DomainCommand
    {
        public string? Reason { get; set; }
    }
}
