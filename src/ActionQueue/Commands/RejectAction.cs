using System;
using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.ActionQueue.Commands
{
    /// <summary>
    /// Command for rejecting an action
    /// </summary>
    public class RejectAction : DomainCommand
    {
        /// <summary>
        /// Optional reason for rejection
        /// </summary>
        public String? Reason { get; set; }
        
        /// <summary>
        /// User rejecting the action
        /// </summary>
        public String DecidedBy { get; set; } = "";
    }
}
