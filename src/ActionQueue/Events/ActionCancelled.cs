using System;
using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.ActionQueue.Events
{
    /// <summary>
    /// Domain event raised when an action is cancelled
    /// </summary>
    public class ActionCancelled : DomainEvent
    {
        public String? Reason { get; set; }
        /// <summary>
        /// Defaults to empty rather than null, so projections copying it never store null.
        /// </summary>
        public String CancelledBy { get; set; } = "";
        public DateTime CancelledAt { get; set; }
    }
}
