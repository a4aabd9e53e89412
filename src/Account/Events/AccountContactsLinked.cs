using System;
using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.Account.Events;

/// Records which contact IDs are tagged as the account's primary, billing or technical primary
/// contact. A null id means "unchanged".
public class AccountContactsLinked : DomainEvent
{
    /// <summary>
    /// A link cannot be cleared through this event, because null means "keep the current ID".
    /// </summary>
    public Guid? PrimaryContactID { get; set; }
    public Guid? BillingContactID { get; set; }
    public Guid? TechnicalPrimaryContactID { get; set; }
}
