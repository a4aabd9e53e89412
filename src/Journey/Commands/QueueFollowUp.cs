/*
 * Asks for another follow-up on the current step.
 */
using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.Journey.Commands;

public class QueueFollowUp : DomainCommand
{
    public int MaxFollowUps { get; set; }
    public string? OnNoResponse { get; set; }
}
