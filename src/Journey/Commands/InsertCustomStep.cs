/*
 * Describes a step to add at a one-based position. AfterStep must lie between 0 and the current
 * step count, or the list insert throws.
 */
using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.Journey.Commands;

public class InsertCustomStep : DomainCommand
{
    /// <summary>
    /// Insert after this step number. Pass 0 to insert at the very beginning.
    /// e.g. AfterStep = 2 inserts the new step between step 2 and step 3.
    /// </summary>
    public int AfterStep { get; set; }
    public string Name { get; set; } = "";
    public string ActionType { get; set; } = "";
    public string? Channel { get; set; }
    public string? WaitFor { get; set; }
}
