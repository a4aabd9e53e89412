using System;
using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.ActionQueue.Commands
{
    /// <summary>
    /// Command for cancelling an action
    /// </summary>
    public class CancelAction : DomainCommand
    {
        /// <summary>
        /// Optional reason for cancellation
        /// </summary>
        public String? Reason { get; set; }
        
        /// <summary>
        /// User cancelling the action
        /// </summary>
        public String CancelledBy { get; set; } = "";
    }
}
