/*
 * Stand-in for the per-tenant repositories of the maker's TELTATRO.Data.Core library, which cannot
 * be had. Rows are kept in memory as Newtonsoft JSON, keyed by their _id property, one store per
 * tenant. Every read returns a fresh copy, so only Create, Update and Upsert change what is stored.
 * Upsert's notifyChange flag says whether the write is announced to change listeners; the
 * stand-in has none, so both values store the row the same way.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TELTATRO.Data.Core.Repositories;

public interface IEntityRepositoryCache<T, TKey>
{
    Task<IEntityRepository<T, TKey>> GetRepositoryForTenant(string tenantCode);
}

public interface IEntityRepository<T, TKey>
{
    /// <summary>The row with this _id, or null.</summary>
    Task<T?> GetByID(TKey id);
    Task<List<T>> GetAll();
    /// <summary>Adds a row; throws if its _id is already stored.</summary>
    Task Create(T entity);
    /// <summary>Replaces a stored row; throws if its _id is not stored.</summary>
    Task Update(T entity);
    /// <summary>Adds the row, or replaces the one stored under its _id.</summary>
    Task Upsert(T entity, bool notifyChange = true);
}

public class EntityRepositoryCache<T, TKey> : IEntityRepositoryCache<T, TKey>
{
    private readonly Dictionary<string, EntityRepository<T, TKey>> _tenants = new();

    public Task<IEntityRepository<T, TKey>> GetRepositoryForTenant(string tenantCode)
    {
        lock (_tenants)
        {
            if (!_tenants.TryGetValue(tenantCode, out var repository))
            {
                _tenants[tenantCode] = repository = new EntityRepository<T, TKey>();
            }
            return Task.FromResult<IEntityRepository<T, TKey>>(repository);
        }
    }
}

public class EntityRepository<T, TKey> : IEntityRepository<T, TKey>
{
    private readonly Dictionary<string, string> _rows = new();

    public Task<T?> GetByID(TKey id)
    {
        lock (_rows)
        {
            return Task.FromResult(_rows.TryGetValue(Key(JToken.FromObject(id!)), out var json)
                ? JsonConvert.DeserializeObject<T>(json)
                : default);
        }
    }

    public Task<List<T>> GetAll()
    {
        lock (_rows)
        {
            return Task.FromResult(_rows.Values.Select(json => JsonConvert.DeserializeObject<T>(json)!).ToList());
        }
    }

    public Task Create(T entity) => Write(entity, mustExist: false);

    public Task Update(T entity) => Write(entity, mustExist: true);

    public Task Upsert(T entity, bool notifyChange = true) => Write(entity, mustExist: null);

    private Task Write(T entity, bool? mustExist)
    {
        var row = JObject.FromObject(entity!);
        var key = Key(row["_id"] ?? throw new InvalidOperationException($"{typeof(T).Name} has no _id."));
        lock (_rows)
        {
            if (mustExist is { } must && _rows.ContainsKey(key) != must)
            {
                throw new InvalidOperationException(must
                    ? $"No {typeof(T).Name} with _id {key} is stored."
                    : $"A {typeof(T).Name} with _id {key} is already stored.");
            }
            _rows[key] = row.ToString(Formatting.None);
        }
        return Task.CompletedTask;
    }

    private static string Key(JToken id) => id.ToString(Formatting.None);
}
