using System;
using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.ActionQueue.Commands
{
    /// <summary>
    /// Command for approving an action
    /// </summary>
    public class ApproveAction : DomainCommand
    {
        /// <summary>
        /// Optional: Abby can modify the payload before approving
        /// </summary>
        public String? ModifiedPayload { get; set; }
        
        /// <summary>
        /// User approving the action
        /// </summary>
        public String DecidedBy { get; set; } = "";
    }
}
