using System;
using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.ActionQueue.Commands
{
    /// <summary>
    /// Command for reopening a rejected or cancelled action back to pending
    /// </summary>
    public class ReopenAction : DomainCommand
    {
        /// <summary>
        /// User reopening the action
        /// </summary>
        public String ReopenedBy { get; set; } = "";
    }
}
