/*
 * Event-sourced aggregate for one suggested follow-up action. Each Handle method turns a command
 * into zero or one event, and the matching Apply method folds that event into the properties
 * below. Handlers give each event a new Guid, the command's AggregateID and CreatedBy, and the
 * current UTC time, but change no state themselves. Status becomes Pending on queueing, then
 * Approved, Rejected, Executed or Cancelled, and reopening returns it to Pending. Only
 * cancellation reads current state, so it depends on earlier events having been applied first.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CQRS.Core.CQRS;
using TELTATRO.CRM.Core.Domain.ActionQueue.Commands;
using TELTATRO.CRM.Core.Domain.ActionQueue.Events;
using TELTATRO.CRM.Core.Domain.ActionQueue.Model.ActionQueueParts;

namespace TELTATRO.CRM.Core.Domain.ActionQueue.Model
{
    /// <summary>
    /// Every command type here has exactly one matching event type, so each decision (Handle) and
    /// its state change (Apply) sit side by side in this class.
    /// </summary>
    public class ActionQueue : Aggregate,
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
        public Guid OpportunityAggregateID { get; set; }
        public Guid? ContactID { get; set; }
        public ActionType ActionType { get; set; }
        public ActionPriority Priority { get; set; }
        /// <summary>
        /// Only the Apply methods set this. ActionQueued and ActionReopened make it Pending, and it
        /// is the only property a handler checks.
        /// </summary>
        public ActionStatus Status { get; set; }
        public string Payload { get; set; }
        public string AgentReasoning { get; set; }
        public bool AutoExecute { get; set; }
        public string Title { get; set; }
        public decimal? Score { get; set; }
        public Guid? CompanyAggregateID { get; set; }
        public string CompanyCode { get; set; }

        public IEnumerable<DomainEvent> Handle(QueueAction c)
        {
            // Copies the command fields onto the event one for one. Status is not carried because
            // Apply always starts a queued action as Pending.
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

        public IEnumerable<DomainEvent> Handle(ApproveAction c)
        {
            // ModifiedPayload passes through as given; null means the queued payload is approved
            // unchanged, as Apply(ActionApproved) shows.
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

        public IEnumerable<DomainEvent> Handle(ExecuteAction c)
        {
            yield return new ActionExecuted
            {
                ID = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created = DateTime.UtcNow,
                CreatedBy = c.CreatedBy,
                ExecutedAt = DateTime.UtcNow
            };
        }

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

        public IEnumerable<DomainEvent> Handle(CancelAction c)
        {
            // Because this is an iterator, the check runs only when the result is enumerated. For
            // any status other than Pending, such as Approved, the sequence is empty and no
            // ActionCancelled is produced, so the command changes nothing.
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

        public void Apply(ActionQueued e)
        {
            OpportunityAggregateID = e.OpportunityAggregateID;
            ContactID = e.ContactID;
            ActionType = e.ActionType;
            Priority = e.Priority;
            Status = ActionStatus.Pending;
            Payload = e.Payload;
            AgentReasoning = e.AgentReasoning;
            AutoExecute = e.AutoExecute;
            Title = e.Title;
            Score = e.Score;
            CompanyAggregateID = e.CompanyAggregateID;
            CompanyCode = e.CompanyCode;
        }

        public void Apply(ActionApproved e)
        {
            Status = ActionStatus.Approved;
            // A null ModifiedPayload keeps the queued payload, while any non-null value, even an
            // empty string, replaces it. For example, approving with ModifiedPayload "{}" leaves
            // Payload as "{}".
            if (e.ModifiedPayload != null)
                Payload = e.ModifiedPayload;
        }

        /// <summary>
        /// Reasons, deciders and timestamps stay on the events; these Apply methods keep only the
        /// resulting status.
        /// </summary>
        public void Apply(ActionRejected e) => Status = ActionStatus.Rejected;
        public void Apply(ActionExecuted e) => Status = ActionStatus.Executed;
        /// <summary>
        /// Returning to Pending lets a later CancelAction produce an event again.
        /// </summary>
        public void Apply(ActionReopened e) => Status = ActionStatus.Pending;
        public void Apply(ActionCancelled e) => Status = ActionStatus.Cancelled;
    }
}
