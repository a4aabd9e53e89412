/*
 * Command types for the action queue. Each extends DomainCommand and is handled by the matching
 * Handle method on the ActionQueue aggregate, which copies these fields onto the corresponding
 * event.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CRM.Core.Domain.ActionQueue.Model.ActionQueueParts;

namespace TELTATRO.CRM.Core.Domain.ActionQueue.Commands
{
    public class QueueAction : DomainCommand
    {
        public Guid OpportunityAggregateID { get; set; }
        public Guid? ContactID { get; set; }
        public ActionType ActionType { get; set; }
        /// <summary>
        /// A caller that omits Priority queues a Medium action, because the handler copies this
        /// value straight onto ActionQueued.
        /// </summary>
        public ActionPriority Priority { get; set; } = ActionPriority.Medium;
        public string Payload { get; set; }
        public string AgentReasoning { get; set; }
        public int? SequenceStepID { get; set; }
        public bool AutoExecute { get; set; }
        public string Title { get; set; }
        public decimal? Score { get; set; }
        public Guid? CompanyAggregateID { get; set; }
        public string CompanyCode { get; set; }
    }

    public class ApproveAction : DomainCommand
    {
        /// <summary>
        /// Leave this null to approve the payload unchanged. Any non-null value replaces the stored
        /// payload when the approval is applied.
        /// </summary>
        public string ModifiedPayload { get; set; }
        public string DecidedBy { get; set; } = "";
    }

    public class RejectAction : DomainCommand
    {
        public string Reason { get; set; }
        public string DecidedBy { get; set; } = "";
    }

    /// <summary>
    /// This command carries nothing beyond the base command fields; the handler stamps the
    /// execution time itself.
    /// </summary>
    public class ExecuteAction : DomainCommand { }

    public class ReopenAction : DomainCommand
    {
        public string ReopenedBy { get; set; } = "";
    }

    /// <summary>
    /// Cancellation only takes effect while the action is Pending; otherwise the handler produces
    /// no event.
    /// </summary>
    public class CancelAction : DomainCommand
    {
        public string Reason { get; set; }
        public string CancelledBy { get; set; } = "";
    }
}
