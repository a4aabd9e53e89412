/*
 * Stand-in for the base types of the maker's TELTATRO.CQRS.Core library, which cannot be had. It
 * holds only the members that this library's aggregates, commands and events use.
 */
namespace TELTATRO.CQRS.Core.Base;

/// <summary>
/// An event-sourced aggregate. The command sender sets AggregateID before it replays the stored
/// events onto a new instance.
/// </summary>
public abstract class Aggregate
{
    public Guid AggregateID { get; set; }
}

/// <summary>
/// A request to change one aggregate, named by AggregateID.
/// </summary>
public abstract class DomainCommand
{
    public Guid ID { get; set; }
    public Guid AggregateID { get; set; }
    public string? CreatedBy { get; set; }
}

/// <summary>
/// A fact recorded for one aggregate.
/// </summary>
public abstract class DomainEvent
{
    public Guid ID { get; set; }
    public Guid AggregateID { get; set; }
    public DateTime Created { get; set; }
    public string? CreatedBy { get; set; }
}
