using System;
using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.ActionQueue.Events
{
    /// <summary>
    /// Domain event raised when a rejected/cancelled action is reopened back to pending
    /// </summary>
    public class ActionReopened : DomainEvent
    {
        /// <summary>
        /// Copied into UpdatedBy on the read model instead of the event's CreatedBy.
        /// </summary>
        public String ReopenedBy { get; set; } = "";
        public DateTime ReopenedAt { get; set; }
    }
}
