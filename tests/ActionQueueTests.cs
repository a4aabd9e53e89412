/*
 * Drives one queued-action aggregate by sending commands through Crm and reading back its
 * QueuedAction row or stored events after each step. Every command in a test uses the same
 * aggregate id, so each step starts from the state the step before it left, and the order of sends
 * is what the tests check. The tests cover moves between Pending, Approved, Executed, Rejected and
 * Cancelled, a cancel that is ignored outside Pending, and the JSON name under which the queued
 * event stores AgentReasoning.
 */
using Newtonsoft.Json;
using TELTATRO.CRM.Core.Domain.ActionQueue.Commands;
using TELTATRO.CRM.Core.Domain.ActionQueue.Events;
using TELTATRO.CRM.Core.Domain.ActionQueue.Model.ActionQueueParts;
using TELTATRO.CRM.Core.Model;

namespace TELTATRO.CRM.Core.Tests;

public class ActionQueueTests
{
    /// <summary>
    /// Each test class instance builds its own Crm, and xUnit creates a new instance for every
    /// test, so no test shares a Crm with another.
    /// </summary>
    private readonly Crm _crm = new();
    private readonly Guid _id = Guid.NewGuid();

    private async Task<QueuedAction> Row() => (await _crm.Row<QueuedAction>(_id))!;

    [Fact]
    public async Task Lifecycle_QueueApproveExecuteReopenRejectCancel()
    {
        await _crm.Send(new QueueAction { AggregateID = _id, OpportunityAggregateID = Guid.NewGuid(), ActionType = ActionType.SendProposal, Payload = "draft", AgentReasoning = "warm lead" });
        var queued = await Row();
        // The command set no Priority, so Medium is the value the queue fills in.
        Assert.Equal(("Pending", "Medium", "SendProposal", "warm lead"), (queued.Status, queued.Priority, queued.ActionType, queued.AgentReasoning));

        await _crm.Send(new ApproveAction { AggregateID = _id, DecidedBy = "bob" });
        var approved = await Row();
        // An approve without ModifiedPayload keeps the payload given at queue time.
        Assert.Equal(("Approved", "draft", "bob"), (approved.Status, approved.Payload, approved.DecidedBy));
        // A second approve on an already Approved action is accepted, and here only the payload is
        // replaced.
        await _crm.Send(new ApproveAction { AggregateID = _id, ModifiedPayload = "final" });
        Assert.Equal("final", (await Row()).Payload);

        await _crm.Send(new ExecuteAction { AggregateID = _id });
        var executed = await Row();
        Assert.Equal("Executed", executed.Status);
        Assert.NotNull(executed.ExecutedAt);

        // Reopen takes an Executed action back to Pending and clears DecidedBy and ExecutedAt,
        // while UpdatedBy records who reopened it.
        await _crm.Send(new ReopenAction { AggregateID = _id, ReopenedBy = "carol" });
        var reopened = await Row();
        Assert.Equal(("Pending", null, null, "carol"), (reopened.Status, reopened.DecidedBy, reopened.ExecutedAt, reopened.UpdatedBy));

        await _crm.Send(new RejectAction { AggregateID = _id, DecidedBy = "dave", Reason = "no" });
        var rejected = await Row();
        Assert.Equal(("Rejected", "dave"), (rejected.Status, rejected.DecidedBy));

        // Reopening also works from Rejected, which puts the action back in Pending so the cancel
        // that follows is valid.
        await _crm.Send(new ReopenAction { AggregateID = _id });
        await _crm.Send(new CancelAction { AggregateID = _id, CancelledBy = "erin" });
        var cancelled = await Row();
        // Cancel stores its actor in DecidedBy, the same field that approve and reject fill.
        Assert.Equal(("Cancelled", "erin"), (cancelled.Status, cancelled.DecidedBy));
    }

    [Fact]
    public async Task Cancel_OnlyWhilePending()
    {
        await _crm.Send(new QueueAction { AggregateID = _id });
        await _crm.Send(new ApproveAction { AggregateID = _id });
        // This is the event count after approve, used below to show that cancel appends nothing.
        var events = await _crm.EventCount(_id);

        // A cancel on an Approved action raises no error. It is dropped without storing an event,
        // as the next two asserts show.
        await _crm.Send(new CancelAction { AggregateID = _id, CancelledBy = "erin" });

        Assert.Equal(events, await _crm.EventCount(_id));
        Assert.Equal("Approved", (await Row()).Status);
    }

    [Fact]
    public async Task AgentReasoning_IsStoredUnderItsJsonName()
    {
        // The serialized ActionQueued carries AgentReasoning under the JSON property name in the
        // literal, and that same name reads back into AgentReasoning.
        Assert.Contains("\"HerbertReasoning\":\"why\"", JsonConvert.SerializeObject(new ActionQueued { AgentReasoning = "why" }));
        Assert.Equal("why", JsonConvert.DeserializeObject<ActionQueued>("{\"HerbertReasoning\":\"why\"}")!.AgentReasoning);

        await _crm.Send(new QueueAction { AggregateID = _id, AgentReasoning = "replayed" });
        // For a fresh aggregate the first stored event is the ActionQueued, read straight from the
        // event store to show the value survives storage.
        Assert.Equal("replayed", ((ActionQueued)(await _crm.Sender.EventStore.GetEvents(Crm.Tenant, _id))[0]).AgentReasoning);
    }
}
