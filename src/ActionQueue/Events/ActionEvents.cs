/*
 * Event types recorded for the action queue, one for each state change, each extending DomainEvent
 * and holding what happened, who did it and when. ActionQueued holds the full initial state, while
 * the others carry only the changed values and the audit fields that the aggregate's Apply methods
 * read.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CRM.Core.Domain.ActionQueue.Model.ActionQueueParts;
using Newtonsoft.Json;

namespace TELTATRO.CRM.Core.Domain.ActionQueue.Events
{
    public class ActionQueued : DomainEvent
    {
        public Guid OpportunityAggregateID { get; set; }
        public Guid? ContactID { get; set; }
        public ActionType ActionType { get; set; }
        public ActionPriority Priority { get; set; }
        public string Payload { get; set; }

        /// <summary>
        /// This property is serialized under a different JSON name than the C# property, so stored
        /// events use that name. Removing the attribute would leave AgentReasoning null when events
        /// written with it are read back.
        /// </summary>
        [JsonProperty("HerbertReasoning")]
        public string AgentReasoning { get; set; }
        public int? SequenceStepID { get; set; }
        public bool AutoExecute { get; set; }
        public string Title { get; set; }
        public decimal? Score { get; set; }
        public Guid? CompanyAggregateID { get; set; }
        public string CompanyCode { get; set; }
    }

    public class ActionApproved : DomainEvent
    {
        public string ModifiedPayload { get; set; }
        public string DecidedBy { get; set; } = "";
        /// <summary>
        /// The handler sets this from its own clock, not from the command.
        /// </summary>
        public DateTime DecidedAt { get; set; }
    }

    public class ActionRejected : DomainEvent
    {
        public string Reason { get; set; }
        public string DecidedBy { get; set; } = "";
        public DateTime DecidedAt { get; set; }
    }

    public class ActionExecuted : DomainEvent
    {
        public DateTime ExecutedAt { get; set; }
    }

    public class ActionReopened : DomainEvent
    {
        public string ReopenedBy { get; set; } = "";
        public DateTime ReopenedAt { get; set; }
    }

    public class ActionCancelled : DomainEvent
    {
        public string Reason { get; set; }
        public string CancelledBy { get; set; } = "";
        public DateTime CancelledAt { get; set; }
    }
}
