/*
 * Asks to resume; the journey returns to PendingDraft.
 */
using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.Journey.Commands;

public class ResumeSequence : DomainCommand
{
}
