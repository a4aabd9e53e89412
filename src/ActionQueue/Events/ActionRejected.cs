using System;
using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.ActionQueue.Events
{
    /// <summary>
    /// Domain event raised when an action is rejected
    /// </summary>
    public class ActionRejected : DomainEvent
    {
        public String? Reason { get; set; }
        /// <summary>
        /// Empty by default, so an unset decider is stored as empty text rather than null.
        /// </summary>
        public String DecidedBy { get; set; } = "";
        public DateTime DecidedAt { get; set; }
    }
}
