/*
 * Raised when advancing from the last step or beyond it; ends the journey.
 */
using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.Journey.Events;

public class SequenceCompleted : DomainEvent
{
}
