/*
 * Sets the journey status to paused without moving its step.
 */
using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.Journey.Events;

public class SequencePaused : DomainEvent
{
}
