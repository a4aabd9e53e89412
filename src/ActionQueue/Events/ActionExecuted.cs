using System;
using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.ActionQueue.Events
{
    /// <summary>
    /// Domain event raised when an action is executed
    /// </summary>
    public class ActionExecuted : DomainEvent
    {
        /// <summary>
        /// Set from the server clock when the command is handled.
        /// </summary>
        public DateTime ExecutedAt { get; set; }
    }
}
