namespace TELTATRO.CRM.Core.Domain.PipelineStageDefinition.Model.PipelineStageDefinitionParts;

/// <summary>
/// The channel on which a stage advances to the next one.
/// </summary>
public enum ChannelType
{
    InboundTraction,
}
