/*
 * Checks the customer journey through both its SequenceInstance read row and the CustomerJourney
 * aggregate rebuilt by Load, so the two views can be compared after the same commands. Assign sets
 * up three named steps. The tests then queue follow-ups, advance, jump to a step, insert a custom
 * step, pause, resume and cancel, checking the step number, status, follow-up count and whether
 * the journey is active.
 */
using Newtonsoft.Json;
using TELTATRO.CRM.Core.Domain.Journey.Commands;
using TELTATRO.CRM.Core.Domain.Journey.Model;
using TELTATRO.CRM.Core.Domain.Journey.Model.JourneyParts;
using TELTATRO.CRM.Core.Model;

namespace TELTATRO.CRM.Core.Tests;

public class JourneyTests
{
    private readonly Crm _crm = new();
    private readonly Guid _id = Guid.NewGuid();

    private Task Assign() => _crm.Send(new AssignSequence
    {
        AggregateID = _id, OpportunityAggregateID = Guid.NewGuid(), TemplateName = "Outbound", TotalSteps = 3,
        Steps = [new() { StepNumber = 1, Name = "Intro" }, new() { StepNumber = 2, Name = "Demo" }, new() { StepNumber = 3, Name = "Close" }]
    });

    private async Task<SequenceInstance> Row() => (await _crm.Row<SequenceInstance>(_id))!;

    [Fact]
    public async Task AssignFollowUpAdvanceGoToAndComplete()
    {
        await Assign();
        var row = await Row();
        // A new assignment starts at step 1 with the status PendingDraft.
        Assert.Equal((1, "PendingDraft", true), (row.CurrentStep, row.StepStatus, row.IsActive));

        await _crm.Send(new QueueFollowUp { AggregateID = _id });
        await _crm.Send(new QueueFollowUp { AggregateID = _id });
        row = await Row();
        // Each QueueFollowUp adds one to the count and sets the status to FollowUpDue.
        Assert.Equal((2, "FollowUpDue"), (row.FollowUpCount, row.StepStatus));

        await _crm.Send(new AdvanceSequence { AggregateID = _id, Trigger = SequenceAdvanceTrigger.MeetingHeld });
        row = await Row();
        // Advancing moves to the next step and resets the follow-up count to zero.
        Assert.Equal((2, 0, "PendingDraft"), (row.CurrentStep, row.FollowUpCount, row.StepStatus));
        await _crm.Send(new QueueFollowUp { AggregateID = _id });
        Assert.Equal(1, (await Row()).FollowUpCount);

        await _crm.Send(new GoToStep { AggregateID = _id, StepNumber = 3 });
        // Advancing from the last step completes the journey and makes it inactive, while
        // CurrentStep stays at 3.
        await _crm.Send(new AdvanceSequence { AggregateID = _id });
        row = await Row();
        Assert.Equal((3, "Completed", false), (row.CurrentStep, row.StepStatus, row.IsActive));
        var journey = await _crm.Load<CustomerJourney>(_id);
        // The aggregate rebuilt from events agrees with the row.
        Assert.Equal((3, SequenceStepStatus.Completed, false), (journey.CurrentStep, journey.StepStatus, journey.IsActive));
    }

    [Fact]
    public async Task InsertCustomStep_RenumbersTheStepsAfterIt()
    {
        await Assign();
        await _crm.Send(new AdvanceSequence { AggregateID = _id });
        // Inserting after step 1 while on step 2 moves the current step to 3, so the journey stays
        // on Demo.
        await _crm.Send(new InsertCustomStep { AggregateID = _id, AfterStep = 1, Name = "Case study", ActionType = "Email" });

        var row = await Row();
        // The row keeps its steps as a JSON string.
        var steps = JsonConvert.DeserializeObject<List<SequenceStep>>(row.Steps!)!;
        Assert.Equal(["1 Intro", "2 Case study", "3 Demo", "4 Close"], steps.Select(s => $"{s.StepNumber} {s.Name}"));
        Assert.True(steps[1].IsCustom);
        Assert.Equal((4, 3), (row.TotalSteps, row.CurrentStep));
        var journey = await _crm.Load<CustomerJourney>(_id);
        Assert.Equal((4, "Case study", 3), (journey.TotalSteps, journey.Steps[1].Name, journey.CurrentStep));
        // AfterStep 5 is past the four steps, so the command throws ArgumentOutOfRangeException.
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => _crm.Send(new InsertCustomStep { AggregateID = _id, AfterStep = 5 }));
    }

    [Fact]
    public async Task PauseResumeAndCancel()
    {
        await Assign();
        await _crm.Send(new QueueFollowUp { AggregateID = _id });
        await _crm.Send(new PauseSequence { AggregateID = _id });
        var row = await Row();
        Assert.Equal(("Paused", true), (row.StepStatus, row.IsActive));

        await _crm.Send(new ResumeSequence { AggregateID = _id });
        row = await Row();
        // Resume returns the status to PendingDraft and keeps the follow-up count from before the
        // pause.
        Assert.Equal(("PendingDraft", 1), (row.StepStatus, row.FollowUpCount));

        await _crm.Send(new CancelSequence { AggregateID = _id, Reason = "lost" });
        row = await Row();
        // Cancel, unlike pause, makes the journey inactive.
        Assert.Equal(("Cancelled", false), (row.StepStatus, row.IsActive));
    }
}
