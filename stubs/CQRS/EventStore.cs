/*
 * Stand-in for the event store of the maker's TELTATRO.CQRS.Core library, which cannot be had.
 * Events are kept in memory, per tenant and aggregate, as Newtonsoft JSON with their type, so the
 * [JsonProperty] names on events are the names stored and read back on replay.
 */
using Newtonsoft.Json;
using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CQRS.Core.EventStore;

public interface IEventStore
{
    /// <summary>
    /// The aggregate's events in the order they were saved, read back from their JSON.
    /// </summary>
    Task<IReadOnlyList<DomainEvent>> GetEvents(string tenantCode, Guid aggregateID);

    Task SaveEvents(string tenantCode, Guid aggregateID, IEnumerable<DomainEvent> events);
}

public class InMemoryEventStore : IEventStore
{
    private readonly Dictionary<(string, Guid), List<(Type Type, string Json)>> _streams = new();

    public Task<IReadOnlyList<DomainEvent>> GetEvents(string tenantCode, Guid aggregateID)
    {
        lock (_streams)
        {
            IReadOnlyList<DomainEvent> events = _streams.TryGetValue((tenantCode, aggregateID), out var stream)
                ? stream.Select(s => (DomainEvent)JsonConvert.DeserializeObject(s.Json, s.Type)!).ToList()
                : [];
            return Task.FromResult(events);
        }
    }

    public Task SaveEvents(string tenantCode, Guid aggregateID, IEnumerable<DomainEvent> events)
    {
        lock (_streams)
        {
            if (!_streams.TryGetValue((tenantCode, aggregateID), out var stream))
            {
                _streams[(tenantCode, aggregateID)] = stream = new();
            }
            stream.AddRange(events.Select(e => (e.GetType(), JsonConvert.SerializeObject(e))));
        }
        return Task.CompletedTask;
    }
}
