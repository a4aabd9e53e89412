/*
 * Records a move from one step to the next; applying it changes nothing, and the step-entered
 * event that follows does.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CRM.Core.Domain.Journey.Model.JourneyParts;

namespace TELTATRO.CRM.Core.Domain.Journey.Events;

public class SequenceAdvanced : DomainEvent
{
    public SequenceAdvanceTrigger Trigger { get; set; }
    public int FromStep { get; set; }
    public int ToStep { get; set; }
}
