/*
 * Stand-in for the command sender of the maker's TELTATRO.CQRS.Core library, which cannot be had.
 * It does the sender's work in memory, inside one process:
 *  1. finds the aggregate class in the given assemblies that handles the command's type;
 *  2. rebuilds it from the tenant's stored events for the command's AggregateID;
 *  3. enumerates Handle fully, so a throw stores nothing and reaches the caller;
 *  4. stores the new events and applies them;
 *  5. hands each event, in order, to every ISubscribeToAsync<> of its type in the assemblies,
 *     awaiting each. A subscriber may send commands while it runs.
 * Subscribers are created once, with what their constructors ask for: this sender, the event
 * store, or the one repository cache of a row type that they all share. The caller reads rows
 * through RepositoryCache and events through EventStore.
 * SendCommand stops before it starts when cancellationToken is cancelled. waitForCompletion says
 * whether the caller waits until the command and its subscribers are done; the stand-in always
 * runs them to the end before it returns, so both values behave the same.
 */
using System.Reflection;
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CQRS.Core.EventStore;
using TELTATRO.CQRS.Core.ReadModel;
using TELTATRO.Data.Core.Repositories;

namespace TELTATRO.CQRS.Core.CQRS;

public class CommandSender : ICommandSender
{
    private readonly Type[] _types;
    private readonly Dictionary<Type, object> _repositoryCaches = new();
    private List<object>? _subscribers;

    public CommandSender(params Assembly[] assemblies)
    {
        _types = assemblies.SelectMany(a => a.GetTypes())
            .Where(t => t.IsClass && !t.IsAbstract)
            .OrderBy(t => t.FullName, StringComparer.Ordinal)
            .ToArray();
    }

    public IEventStore EventStore { get; } = new InMemoryEventStore();

    /// <summary>
    /// The repository cache that every subscriber of this sender uses for rows of type T.
    /// </summary>
    public IEntityRepositoryCache<T, Guid> RepositoryCache<T>() =>
        (IEntityRepositoryCache<T, Guid>)Resolve(typeof(IEntityRepositoryCache<T, Guid>));

    /// <summary>
    /// A new aggregate of type T with the tenant's stored events for aggregateID applied.
    /// </summary>
    public async Task<T> Load<T>(string tenantCode, Guid aggregateID) where T : Aggregate =>
        (T)await Load(typeof(T), tenantCode, aggregateID);

    public async Task SendCommand(DomainCommand command, string tenantCode,
        CancellationToken cancellationToken = default, bool waitForCompletion = true)
    {
        cancellationToken.ThrowIfCancellationRequested();

        var handlerType = typeof(IHandleCommand<>).MakeGenericType(command.GetType());
        var aggregateType = _types.FirstOrDefault(t => t.IsSubclassOf(typeof(Aggregate)) && handlerType.IsAssignableFrom(t))
            ?? throw new InvalidOperationException($"No aggregate handles {command.GetType().Name}.");
        var aggregate = await Load(aggregateType, tenantCode, command.AggregateID);

        var events = ((IEnumerable<DomainEvent>)Invoke(handlerType, "Handle", aggregate, command)!).ToList();
        await EventStore.SaveEvents(tenantCode, command.AggregateID, events);
        Apply(aggregate, events);

        foreach (var e in events)
        {
            var subscriberType = typeof(ISubscribeToAsync<>).MakeGenericType(e.GetType());
            foreach (var subscriber in Subscribers().Where(subscriberType.IsInstanceOfType))
            {
                await (Task)Invoke(subscriberType, "Apply", subscriber, e, tenantCode)!;
            }
        }
    }

    private async Task<Aggregate> Load(Type aggregateType, string tenantCode, Guid aggregateID)
    {
        var aggregate = (Aggregate)Activator.CreateInstance(aggregateType)!;
        aggregate.AggregateID = aggregateID;
        Apply(aggregate, await EventStore.GetEvents(tenantCode, aggregateID));
        return aggregate;
    }

    private static void Apply(Aggregate aggregate, IEnumerable<DomainEvent> events)
    {
        foreach (var e in events)
        {
            var applyType = typeof(IApplyEvent<>).MakeGenericType(e.GetType());
            if (applyType.IsInstanceOfType(aggregate))
            {
                Invoke(applyType, "Apply", aggregate, e);
            }
        }
    }

    private static object? Invoke(Type interfaceType, string method, object target, params object[] arguments) =>
        interfaceType.GetMethod(method)!.Invoke(target, BindingFlags.DoNotWrapExceptions, null, arguments, null);

    private List<object> Subscribers() => _subscribers ??= _types
        .Where(t => t.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ISubscribeToAsync<>)))
        .Select(t =>
        {
            var constructor = t.GetConstructors().Single();
            return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        })
        .ToList();

    private object Resolve(Type type)
    {
        if (type == typeof(ICommandSender)) return this;
        if (type == typeof(IEventStore)) return EventStore;
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEntityRepositoryCache<,>))
        {
            lock (_repositoryCaches)
            {
                if (!_repositoryCaches.TryGetValue(type, out var cache))
                {
                    _repositoryCaches[type] = cache = Activator.CreateInstance(
                        typeof(EntityRepositoryCache<,>).MakeGenericType(type.GetGenericArguments()))!;
                }
                return cache;
            }
        }
        throw new InvalidOperationException($"The stand-in sender cannot supply a {type.Name}.");
    }
}
