using System;
using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.ActionQueue.Events
{
    /// <summary>
    /// Domain event raised when an action is approved
    /// </summary>
    public class ActionApproved : DomainEvent
    {
        /// <summary>
        /// Null means the payload was left as queued when approving.
        /// </summary>
        public String? ModifiedPayload { get; set; }
        public String DecidedBy { get; set; } = "";
        public DateTime DecidedAt { get; set; }
    }
}
