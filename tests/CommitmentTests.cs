/*
 * Checks the commitment aggregate: creation with trimming of its description, deadline changes,
 * fulfilment and cancellation, and refusals for bad input or for a commitment that is no longer
 * Active. Refused commands go through Crm.Refused, which also checks that no event was stored, and
 * the tests then read the row to show it kept its earlier state. One test replays the creation
 * event straight into the write handler to show that a redelivery does not reset the row.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.Common.ErrorHandling.Exceptions;
using TELTATRO.CRM.Core.Domain.Commitment.Commands;
using TELTATRO.CRM.Core.Domain.Commitment.Events;
using TELTATRO.CRM.Core.Domain.Commitment.Model.CommitmentParts;
using TELTATRO.CRM.Core.Domain.Commitment.ReadModel.WriterHandlers;
using TELTATRO.CRM.Core.Model;

namespace TELTATRO.CRM.Core.Tests;

public class CommitmentTests
{
    private readonly Crm _crm = new();
    private readonly Guid _id = Guid.NewGuid();
    /// <summary>
    /// The UTC kind matters, because creates and deadline changes whose DateTime has an Unspecified
    /// kind are refused.
    /// </summary>
    private static readonly DateTime Deadline = new(2027, 1, 15, 12, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// The description carries surrounding spaces to show that creation trims them.
    /// </summary>
    private CreateCommitment Create() => new() { AggregateID = _id, Description = "  Send pricing  ", DeadlineAt = Deadline, CompanyAggregateID = Guid.NewGuid() };

    private async Task<Commitment> Row() => (await _crm.Row<Commitment>(_id))!;

    [Fact]
    public async Task CreateFulfilAndChangeDeadline()
    {
        await _crm.Send(Create());
        var row = await Row();
        Assert.Equal(("Send pricing", Deadline, CommitmentStatus.Active), (row.Description, row.DeadlineAt, row.Status));

        // ToLocalTime gives a Local-kind value for the same instant. DateTime equality compares
        // ticks only, so the assert below requires the row to hold the UTC ticks.
        var later = Deadline.AddDays(3).ToLocalTime();
        await _crm.Send(new UpdateCommitmentDeadline { AggregateID = _id, NewDeadlineAt = later });
        Assert.Equal(Deadline.AddDays(3), (await Row()).DeadlineAt);

        await _crm.Send(new FulfillCommitment { AggregateID = _id, FulfilledBy = "bob", FulfillmentEvidence = "sent" });
        row = await Row();
        Assert.Equal((CommitmentStatus.Fulfilled, "bob", "sent"), (row.Status, row.FulfilledBy, row.FulfillmentEvidence));

        // A redelivered creation event leaves the fulfilled row as it is.
        var created = (CommitmentCreated)(await _crm.Sender.EventStore.GetEvents(Crm.Tenant, _id))[0];
        // Applying the creation event again directly to the write handler plays the part of a
        // redelivery.
        await new CommitmentWriteHandler(_crm.Sender.RepositoryCache<Commitment>()).Apply(created, Crm.Tenant);
        row = await Row();
        Assert.Equal((CommitmentStatus.Fulfilled, "bob"), (row.Status, row.FulfilledBy));
    }

    [Fact]
    public async Task Cancel_WritesWhoAndWhy()
    {
        await _crm.Send(Create());
        await _crm.Send(new CancelCommitment { AggregateID = _id, CancelledBy = "bob", Reason = "dropped" });

        var row = await Row();
        Assert.Equal((CommitmentStatus.Cancelled, "bob", "dropped"), (row.Status, row.CancelledBy, row.CancelledReason));
    }

    /// <summary>
    /// Each entry spoils one field of a valid create and gives the text the refusal message must
    /// contain.
    /// </summary>
    public static TheoryData<Action<CreateCommitment>, string> InvalidCreates => new()
    {
        { c => c.Description = "   ", "Description is empty" },
        { c => c.DeadlineAt = default, "DeadlineAt is the default DateTime value" },
        { c => c.DeadlineAt = new DateTime(2027, 1, 1), "DeadlineAt has no timezone" },
        { c => c.OpportunityAggregateID = Guid.Empty, "OpportunityAggregateID is Guid.Empty" },
        { c => c.CompanyAggregateID = Guid.Empty, "CompanyAggregateID is Guid.Empty" },
        { c => c.ContactID = Guid.Empty, "ContactID is Guid.Empty" },
    };

    [Theory, MemberData(nameof(InvalidCreates))]
    public async Task Create_RefusesInvalidInput(Action<CreateCommitment> spoil, string message)
    {
        var command = Create();
        spoil(command);

        Assert.Contains(message, (await _crm.Refused<SimpleFriendlyException>(command)).Message);
        // A refused create writes no row.
        Assert.Null(await _crm.Row<Commitment>(_id));
    }

    [Fact]
    public async Task FulfilCancelAndDeadline_OnlyWhileActive()
    {
        var create = Create();
        // A 70-character description shows that the error detail cuts it to 60 characters plus an
        // ellipsis.
        create.Description = new string('d', 70);
        await _crm.Send(create);
        await _crm.Send(new FulfillCommitment { AggregateID = _id });

        foreach (var command in new DomainCommand[]
        {
            new FulfillCommitment { AggregateID = _id },
            new CancelCommitment { AggregateID = _id },
            new UpdateCommitmentDeadline { AggregateID = _id, NewDeadlineAt = default }
        })
        {
            var ex = await _crm.Refused<SimpleFriendlyException>(command);
            Assert.Contains("is Fulfilled, not Active", ex.Message);
            Assert.EndsWith($"CurrentDescription={new string('d', 60)}...", ex.Detail);
        }
        Assert.Equal(CommitmentStatus.Fulfilled, (await Row()).Status);
        // Only the create and the first fulfil were stored.
        Assert.Equal(2, await _crm.EventCount(_id));
    }

    [Fact]
    public async Task ChangeDeadline_RefusesDefaultAndUnspecified()
    {
        await _crm.Send(Create());

        await _crm.Refused<SimpleFriendlyException>(new UpdateCommitmentDeadline { AggregateID = _id, NewDeadlineAt = default });
        await _crm.Refused<SimpleFriendlyException>(new UpdateCommitmentDeadline { AggregateID = _id, NewDeadlineAt = new DateTime(2027, 2, 1) });
        Assert.Equal(Deadline, (await Row()).DeadlineAt);
    }
}
