/*
 * Carries the already incremented follow-up count and the step it belongs to.
 */
using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.Journey.Events;

public class FollowUpQueued : DomainEvent
{
    public int FollowUpCount { get; set; }
    public int StepNumber { get; set; }
}
