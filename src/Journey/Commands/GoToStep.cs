/*
 * Moves to any step number; the handler checks no range and never completes the journey.
 */
using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.Journey.Commands;

public class GoToStep : DomainCommand
{
    /// <summary>
    /// Navigate to any step — forward or backwards.
    /// Gives the operator full control of their journey.
    /// </summary>
    public int StepNumber { get; set; }
}
