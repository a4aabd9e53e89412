/*
 * Checks that a pipeline stage definition can be created, updated and archived, and that loading
 * it through Crm gives the expected state after each step.
 */
using TELTATRO.CRM.Core.Domain.PipelineStageDefinition.Commands;
using TELTATRO.CRM.Core.Domain.PipelineStageDefinition.Model.PipelineStageDefinitionParts;
using StageDefinition = TELTATRO.CRM.Core.Domain.PipelineStageDefinition.Model.PipelineStageDefinition;

namespace TELTATRO.CRM.Core.Tests;

public class PipelineStageDefinitionTests
{
    [Fact]
    public async Task CreateUpdateArchive_RebuildFromEvents()
    {
        var crm = new Crm();
        var id = Guid.NewGuid();
        await crm.Send(new CreatePipelineStageDefinition { AggregateID = id, Name = "Qualified", SequenceOrder = 2, TimeoutHours = 48, AdvancesOn = ChannelType.InboundTraction, EgressClassification = "warm" });
        var stage = await crm.Load<StageDefinition>(id);
        // A new definition starts with IsActive true.
        Assert.Equal(("Qualified", 2, 48, ChannelType.InboundTraction, "warm", true),
            (stage.Name, stage.SequenceOrder, stage.TimeoutHours, stage.AdvancesOn, stage.EgressClassification, stage.IsActive));

        // This update leaves out TimeoutHours, AdvancesOn and EgressClassification.
        await crm.Send(new UpdatePipelineStageDefinition { AggregateID = id, Name = "Engaged", SequenceOrder = 3, MaxDaysInStage = 14 });
        await crm.Send(new ArchivePipelineStageDefinition { AggregateID = id, Reason = "merged" });

        stage = await crm.Load<StageDefinition>(id);
        // The fields left out of the update come back as null instead of keeping their earlier
        // values. Archiving sets IsActive to false.
        Assert.Equal(("Engaged", 3, null, null, 14, null, false),
            (stage.Name, stage.SequenceOrder, stage.TimeoutHours, stage.AdvancesOn, stage.MaxDaysInStage, stage.EgressClassification, stage.IsActive));
    }
}
