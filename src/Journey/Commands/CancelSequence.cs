/*
 * Ends the journey at any point, with an optional free-text reason.
 */
using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.Journey.Commands;

public class CancelSequence : DomainCommand
{
    public string? Reason { get; set; }
}
