using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.ActionQueue.Commands
{
    /// <summary>
    /// Command for marking an action as executed
    /// </summary>
    public class ExecuteAction : DomainCommand
    {
    }
}
