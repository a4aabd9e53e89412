/*
 * Records a custom-step insert together with the complete renumbered list, so applying it replaces
 * the steps wholesale and sets the new total.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CRM.Core.Domain.Journey.Model.JourneyParts;

namespace TELTATRO.CRM.Core.Domain.Journey.Events;

public class CustomStepInserted : DomainEvent
{
    public int AfterStep { get; set; }
    public SequenceStep NewStep { get; set; } = new();
    public List<SequenceStep> UpdatedSteps { get; set; } = new();
    public int NewTotalSteps { get; set; }
}
