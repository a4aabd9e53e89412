/*
 * Asks to pause the journey at its current step.
 */
using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.Journey.Commands;

public class PauseSequence : DomainCommand
{
}
