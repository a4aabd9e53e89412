/*
 * Event recording that an account was archived, with an optional free-text reason.
 */
using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.Account.Events;

public class AccountArchived : DomainEvent
{
    public string? Reason { get; set; }
}
