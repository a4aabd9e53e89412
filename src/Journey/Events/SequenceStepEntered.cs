/*
 * The only event that sets the current step; applying it resets the status and the follow-ups.
 */
using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.Journey.Events;

public class SequenceStepEntered : DomainEvent
{
    public int StepNumber { get; set; }
    public string? StepName { get; set; }
}
