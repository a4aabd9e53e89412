/*
 * Returns a paused journey to PendingDraft at the same step.
 */
using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.Journey.Events;

public class SequenceResumed : DomainEvent
{
}
