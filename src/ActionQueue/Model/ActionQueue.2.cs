using System;
using System.Collections.Generic;
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CQRS.Core.CQRS;
using TELTATRO.CRM.Core.Domain.ActionQueue.Commands;
using TELTATRO.CRM.Core.Domain.ActionQueue.Events;
using TELTATRO.CRM.Core.Domain.ActionQueue.Model.ActionQueueParts;

namespace TELTATRO.CRM.Core.Domain.ActionQueue.Model
{
    /// <summary>
    /// Aggregate handling actions queued by HERBERT awaiting human approval
    /// </summary>
    public class ActionQueue :
        Aggregate,
        IHandleCommand<QueueAction>,
        IHandleCommand<ApproveAction>,
        IHandleCommand<RejectAction>,
        IHandleCommand<ExecuteAction>,
        IHandleCommand<ReopenAction>,
        IHandleCommand<CancelAction>,
        IApplyEvent<ActionQueued>,
        IApplyEvent<ActionApproved>,
        IApplyEvent<ActionRejected>,
        IApplyEvent<ActionExecuted>,
        IApplyEvent<ActionReopened>,
        IApplyEvent<ActionCancelled>
    {
        /// <summary>
        /// Foreign key - opportunity this action relates to
        /// </summary>
        public Guid OpportunityAggregateID { get; set; }

        /// <summary>
        /// Foreign key - contact this action is for
        /// </summary>
        public Guid? ContactID { get; set; }

        /// <summary>
        /// Type of action queued
        /// </summary>
        public ActionType ActionType { get; set; }

        /// <summary>
        /// Priority level
        /// </summary>
        public ActionPriority Priority { get; set; }

        /// <summary>
        /// Current status
        /// </summary>
        public ActionStatus Status { get; set; }

        /// <summary>
        /// JSON payload with action details
        /// </summary>
        public String Payload { get; set; }

        /// <summary>
        /// HERBERT's reasoning for queuing this action
        /// </summary>
        public String AgentReasoning { get; set; }

        /// <summary>
        /// Whether this action can be auto-executed without approval
        /// </summary>
        public Boolean AutoExecute { get; set; }

        /// <summary>
        /// One-line action title
        /// </summary>
        public String Title { get; set; }

        /// <summary>
        /// Score given by Abby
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

        #region IHandleCommand

        /// <summary>
        /// Handle the command to queue a new action
        /// </summary>
        public IEnumerable<DomainEvent> Handle(QueueAction c)
        {
            // Queuing does not check the current state, so a second QueueAction on the same
            // aggregate emits another ActionQueued that resets every field.
            yield return new ActionQueued
            {
                ID = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created = DateTime.UtcNow,
                CreatedBy = c.CreatedBy,
                OpportunityAggregateID = c.OpportunityAggregateID,
                ContactID = c.ContactID,
                ActionType = c.ActionType,
                Priority = c.Priority,
                Payload = c.Payload,
                AgentReasoning = c.AgentReasoning,
                SequenceStepID = c.SequenceStepID,
                AutoExecute = c.AutoExecute,
                Title = c.Title,
                Score = c.Score,
                CompanyAggregateID = c.CompanyAggregateID,
                CompanyCode = c.CompanyCode
            };
        }

        /// <summary>
        /// Handle the command to approve an action
        /// </summary>
        public IEnumerable<DomainEvent> Handle(ApproveAction c)
        {
            // Approve, reject, execute and reopen emit their event whatever the current status;
            // only cancellation checks it.
            yield return new ActionApproved
            {
                ID = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created = DateTime.UtcNow,
                CreatedBy = c.CreatedBy,
                ModifiedPayload = c.ModifiedPayload,
                DecidedBy = c.DecidedBy,
                DecidedAt = DateTime.UtcNow
            };
        }

        /// <summary>
        /// Handle the command to reject an action
        /// </summary>
        public IEnumerable<DomainEvent> Handle(RejectAction c)
        {
            yield return new ActionRejected
            {
                ID = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created = DateTime.UtcNow,
                CreatedBy = c.CreatedBy,
                Reason = c.Reason,
                DecidedBy = c.DecidedBy,
                DecidedAt = DateTime.UtcNow
            };
        }

        /// <summary>
        /// Handle the command to mark an action as executed
        /// </summary>
        public IEnumerable<DomainEvent> Handle(ExecuteAction c)
        {
            // ExecuteAction carries no data of its own; the event only stamps the time and the
            // caller.
            yield return new ActionExecuted
            {
                ID = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created = DateTime.UtcNow,
                CreatedBy = c.CreatedBy,
                ExecutedAt = DateTime.UtcNow
            };
        }

        /// <summary>
        /// Handle the command to reopen an action (rejected/cancelled → pending)
        /// </summary>
        public IEnumerable<DomainEvent> Handle(ReopenAction c)
        {
            yield return new ActionReopened
            {
                ID = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created = DateTime.UtcNow,
                CreatedBy = c.CreatedBy,
                ReopenedBy = c.ReopenedBy,
                ReopenedAt = DateTime.UtcNow
            };
        }

        /// <summary>
        /// Handle the command to cancel an action
        /// </summary>
        public IEnumerable<DomainEvent> Handle(CancelAction c)
        {
            // Can only cancel pending actions
            if (Status != ActionStatus.Pending)
                yield break;

            yield return new ActionCancelled
            {
                ID = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created = DateTime.UtcNow,
                CreatedBy = c.CreatedBy,
                Reason = c.Reason,
                CancelledBy = c.CancelledBy,
                CancelledAt = DateTime.UtcNow
            };
        }

        #endregion

        #region IApplyEvent

        /// <summary>
        /// Apply the event to our state
        /// </summary>
        public void Apply(ActionQueued e)
        {
            // Every field is overwritten from the event, so replaying the history rebuilds the
            // same state regardless of earlier values.
            OpportunityAggregateID = e.OpportunityAggregateID;
            ContactID = e.ContactID;
            ActionType = e.ActionType;
            Priority = e.Priority;
            // A queued action always starts as Pending, whatever AutoExecute says.
            Status = ActionStatus.Pending;
            Payload = e.Payload;
            AgentReasoning = e.AgentReasoning;
            AutoExecute = e.AutoExecute;
            Title = e.Title;
            Score = e.Score;
            CompanyAggregateID = e.CompanyAggregateID;
            CompanyCode = e.CompanyCode;
        }

        /// <summary>
        /// Apply the event to our state
        /// </summary>
        public void Apply(ActionApproved e)
        {
            Status = ActionStatus.Approved;

            // If Abby modified the payload, use that (it's what gets executed)
            if (e.ModifiedPayload != null)
                Payload = e.ModifiedPayload;
        }

        /// <summary>
        /// Apply the event to our state
        /// </summary>
        public void Apply(ActionRejected e)
        {
            Status = ActionStatus.Rejected;
        }

        /// <summary>
        /// Apply the event to our state
        /// </summary>
        public void Apply(ActionExecuted e)
        {
            Status = ActionStatus.Executed;
        }

        /// <summary>
        /// Apply the event to our state
        /// </summary>
        public void Apply(ActionReopened e)
        {
            Status = ActionStatus.Pending;
        }

        /// <summary>
        /// Apply the event to our state
        /// </summary>
        public void Apply(ActionCancelled e)
        {
            Status = ActionStatus.Cancelled;
        }

        #endregion
    }
}
