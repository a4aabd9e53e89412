using TELTATRO.CQRS.Core.Base;
using TELTATRO.CQRS.Core.CQRS;
using TELTATRO.CRM.Core.Model;

namespace TELTATRO.CRM.Core.Tests;

/// <summary>
/// The library joined to the stand-in sender, as the example joins it, with short ways to send
/// commands and read rows and events.
/// </summary>
internal sealed class Crm
{
    public const string Tenant = "acme";

    public CommandSender Sender { get; } = new(typeof(OrganizationAccount).Assembly);

    public Task Send(DomainCommand command, string tenant = Tenant)
    {
        if (command.ID == Guid.Empty) command.ID = Guid.NewGuid();
        command.CreatedBy ??= "alice";
        return Sender.SendCommand(command, tenant);
    }

    public async Task<T?> Row<T>(Guid id, string tenant = Tenant) =>
        await (await Sender.RepositoryCache<T>().GetRepositoryForTenant(tenant)).GetByID(id);

    public async Task<List<T>> Rows<T>(string tenant = Tenant) =>
        await (await Sender.RepositoryCache<T>().GetRepositoryForTenant(tenant)).GetAll();

    public async Task<int> EventCount(Guid aggregateID) => (await Sender.EventStore.GetEvents(Tenant, aggregateID)).Count;

    /// <summary>
    /// Sends a command that must throw TException, and checks that it stored no event.
    /// </summary>
    public async Task<TException> Refused<TException>(DomainCommand command) where TException : Exception
    {
        var before = await EventCount(command.AggregateID);
        var ex = await Assert.ThrowsAsync<TException>(() => Send(command));
        Assert.Equal(before, await EventCount(command.AggregateID));
        return ex;
    }

    public Task<T> Load<T>(Guid aggregateID) where T : Aggregate => Sender.Load<T>(Tenant, aggregateID);
}
