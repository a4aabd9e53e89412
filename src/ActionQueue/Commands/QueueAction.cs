using System;
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CRM.Core.Domain.ActionQueue.Model.ActionQueueParts;

namespace TELTATRO.CRM.Core.Domain.ActionQueue.Commands
{
    /// <summary>
    /// Command for queuing a new action
    /// </summary>
    public class QueueAction : DomainCommand
    {
        /// <summary>
        /// Not nullable, so an omitted value arrives as Guid.Empty and is passed through unchecked.
        /// </summary>
        public Guid OpportunityAggregateID { get; set; }
        
        /// <summary>
        /// Optional contact ID for the action
        /// </summary>
        public Guid? ContactID { get; set; }
        
        /// <summary>
        /// Type of action being queued
        /// </summary>
        public ActionType ActionType { get; set; }
        
        /// <summary>
        /// Priority level (defaults to Medium)
        /// </summary>
        public ActionPriority Priority { get; set; } = ActionPriority.Medium;
        
        /// <summary>
        /// JSON payload with action-specific data (email subject/body, meeting scheduling, etc.)
        /// </summary>
        public String Payload { get; set; }

        /// <summary>
        /// Abby's reasoning for why this action was taken
        /// </summary>
        public String AgentReasoning { get; set; }
        
        /// <summary>
        /// Optional FK to SequenceStep.ID — the sequence step that generated this action.
        /// Nullable for actions queued outside of a sequence (e.g. manual outreach).
        /// </summary>
        public Int32? SequenceStepID { get; set; }

        /// <summary>
        /// Whether this action can be auto-executed without approval (defaults to false)
        /// </summary>
        public Boolean AutoExecute { get; set; } = false;
        
        /// <summary>
        /// Title is a one line description of this action that can be used for notification
        /// </summary>
        public String Title { get; set; }
        
        /// <summary>
        /// Score is a number between 1-10. It gives an overall measure of the probability the recipient will take action on this queued item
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
