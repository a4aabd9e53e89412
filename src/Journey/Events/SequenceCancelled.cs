/*
 * Ends a journey with an optional reason; applying it clears the active flag.
 */
using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.Journey.Events;

public class SequenceCancelled : DomainEvent
{
    public string? Reason { get; set; }
}
