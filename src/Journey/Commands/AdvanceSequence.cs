/*
 * Asks to move one step on; the trigger is recorded on the advance event.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CRM.Core.Domain.Journey.Model.JourneyParts;

namespace TELTATRO.CRM.Core.Domain.Journey.Commands;

public class AdvanceSequence : DomainCommand
{
    public SequenceAdvanceTrigger Trigger { get; set; }
}
