using System;
using TELTATRO.CQRS.Core.Base;
using Newtonsoft.Json;
using TELTATRO.CRM.Core.Domain.ActionQueue.Model.ActionQueueParts;

namespace TELTATRO.CRM.Core.Domain.ActionQueue.Events
{
    /// <summary>
    /// Domain event raised when an action is queued
    /// </summary>
    public class ActionQueued : DomainEvent
    {
        public Guid OpportunityAggregateID { get; set; }
        public Guid? ContactID { get; set; }
        public ActionType ActionType { get; set; }
        public ActionPriority Priority { get; set; }
        public String Payload { get; set; }

        /// <summary>
        /// Serialized under a different property name, so stored events keep that name in their
        /// JSON; renaming the attribute would stop older events from filling this field.
        /// </summary>
        [JsonProperty("HerbertReasoning")]
        public String AgentReasoning { get; set; }

        /// <summary>
        /// Optional FK to SequenceStep.ID — the sequence step that generated this action.
        /// Nullable for actions queued outside of a sequence (e.g. manual outreach).
        /// </summary>
        public Int32? SequenceStepID { get; set; }

        /// <summary>
        /// Copied as given; nothing in the aggregate acts on it.
        /// </summary>
        public Boolean AutoExecute { get; set; }

        /// <summary>
        /// Title is a one line description that can be sent out as notification
        /// </summary>
        public String Title { get; set; }

        /// <summary>
        /// Score provided by Abby in the callback
        /// </summary>
        public Decimal? Score { get; set; }

        /// <summary>
        /// Company aggregate ID snapshot from the opportunity's account
        /// </summary>
        public Guid? CompanyAggregateID { get; set; }

        /// <summary>
        /// Company code snapshot from the opportunity's account
        /// </summary>
        public String CompanyCode { get; set; }
    }
}
