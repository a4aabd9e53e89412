/*
 * Models a promise made to a contact, with a deadline, as an event-sourced aggregate whose
 * lifecycle runs from Active to either Fulfilled or Cancelled. The command handlers check the
 * input and the current status and throw a friendly exception built by Fail when a rule is broken;
 * otherwise they yield one event. The Apply methods then update the state that later checks read.
 * Because the handlers are iterator methods, none of their checks run until the returned sequence
 * is first enumerated. Deadlines are stored in UTC, and fulfilling, cancelling or changing the
 * deadline all require the commitment to still be Active.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CQRS.Core.CQRS;
using TELTATRO.CRM.Core.Domain.Commitment.Commands;
using TELTATRO.CRM.Core.Domain.Commitment.Events;
using TELTATRO.CRM.Core.Domain.Commitment.Model.CommitmentParts;
using TELTATRO.Common.ErrorHandling.Exceptions;

namespace TELTATRO.CRM.Core.Domain.Commitment.Model
{
    public class Commitment : Aggregate,
        IHandleCommand<CreateCommitment>,
        IHandleCommand<FulfillCommitment>,
        IHandleCommand<CancelCommitment>,
        IHandleCommand<UpdateCommitmentDeadline>,
        IApplyEvent<CommitmentCreated>,
        IApplyEvent<CommitmentFulfilled>,
        IApplyEvent<CommitmentCancelled>,
        IApplyEvent<CommitmentDeadlineUpdated>
    {
        public Guid? OpportunityAggregateID { get; set; }
        public Guid? CompanyAggregateID { get; set; }
        public string? CompanyCode { get; set; }
        public Guid? ContactID { get; set; }
        public string? ContactName { get; set; }
        public string? ContactEmail { get; set; }
        public string Description { get; set; } = "";
        public DateTime DeadlineAt { get; set; }
        public CommitmentStatus Status { get; set; }
        public string? SourceEmailID { get; set; }
        public string? SourceEmailSubject { get; set; }
        public string? ExtractedText { get; set; }
        public decimal? ExtractionConfidence { get; set; }

        public IEnumerable<DomainEvent> Handle(CreateCommitment c)
        {
            // A description of only whitespace counts as empty. A valid one is stored trimmed, so
            // "  Send pricing  " becomes "Send pricing".
            if (string.IsNullOrWhiteSpace(c.Description))
                throw Fail(c,
                    "CreateCommitment rejected: Description is empty",
                    "Provide a non-empty description of what was promised.");
            // default is DateTime.MinValue, the value a DateTime property holds when nothing has
            // assigned it.
            if (c.DeadlineAt == default)
                throw Fail(c,
                    "CreateCommitment rejected: DeadlineAt is the default DateTime value",
                    "Supply a concrete deadline (ISO 8601 UTC).");
            // Utc values pass unchanged and Local values are converted by ToUniversalTime below.
            // Unspecified is refused because that conversion would treat the value as being in the
            // server's local zone.
            if (c.DeadlineAt.Kind == DateTimeKind.Unspecified)
                throw Fail(c,
                    "CreateCommitment rejected: DeadlineAt has no timezone (DateTimeKind.Unspecified)",
                    "Supply DeadlineAt as an absolute UTC timestamp — the server will not assume local time.");
            // These three links are optional: null passes, and only Guid.Empty is refused.
            if (c.OpportunityAggregateID == Guid.Empty)
                throw Fail(c,
                    "CreateCommitment rejected: OpportunityAggregateID is Guid.Empty",
                    "Pass null to leave the commitment unlinked; do not pass the empty guid.");
            if (c.CompanyAggregateID == Guid.Empty)
                throw Fail(c,
                    "CreateCommitment rejected: CompanyAggregateID is Guid.Empty",
                    "Pass null to leave the commitment unlinked; do not pass the empty guid.");
            if (c.ContactID == Guid.Empty)
                throw Fail(c,
                    "CreateCommitment rejected: ContactID is Guid.Empty",
                    "Pass null to leave the commitment unlinked; do not pass the empty guid.");
            // The event, not the command, carries the normalised values: the trimmed description
            // and the UTC deadline. For example, 14:00 Local on a server at UTC+2 becomes 12:00
            // UTC.
            yield return new CommitmentCreated
            {
                ID = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created = DateTime.UtcNow,
                CreatedBy = c.CreatedBy,
                OpportunityAggregateID = c.OpportunityAggregateID,
                CompanyAggregateID = c.CompanyAggregateID,
                CompanyCode = c.CompanyCode,
                ContactID = c.ContactID,
                ContactName = c.ContactName,
                ContactEmail = c.ContactEmail,
                Description = c.Description.Trim(),
                DeadlineAt = c.DeadlineAt.ToUniversalTime(),
                SourceEmailID = c.SourceEmailID,
                SourceEmailSubject = c.SourceEmailSubject,
                ExtractedText = c.ExtractedText,
                ExtractionConfidence = c.ExtractionConfidence
            };
        }

        public IEnumerable<DomainEvent> Handle(FulfillCommitment c)
        {
            // RequireActive runs before any event is built, so a Fulfilled or Cancelled commitment
            // yields nothing and throws instead. FulfilledAt is stamped from the server clock, not
            // taken from the command.
            RequireActive(c, "fulfill");
            yield return new CommitmentFulfilled
            {
                ID = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created = DateTime.UtcNow,
                CreatedBy = c.CreatedBy,
                FulfilledAt = DateTime.UtcNow,
                FulfilledBy = c.FulfilledBy,
                FulfillmentEvidence = c.FulfillmentEvidence
            };
        }

        public IEnumerable<DomainEvent> Handle(CancelCommitment c)
        {
            RequireActive(c, "cancel");
            yield return new CommitmentCancelled
            {
                ID = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created = DateTime.UtcNow,
                CreatedBy = c.CreatedBy,
                CancelledAt = DateTime.UtcNow,
                CancelledBy = c.CancelledBy,
                Reason = c.Reason
            };
        }

        public IEnumerable<DomainEvent> Handle(UpdateCommitmentDeadline c)
        {
            // The status check comes first, so an inactive commitment is reported as inactive even
            // when the new deadline is also invalid.
            RequireActive(c, "update deadline of");
            if (c.NewDeadlineAt == default)
                throw Fail(c,
                    "UpdateCommitmentDeadline rejected: NewDeadlineAt is the default DateTime value",
                    "Supply a concrete new deadline (ISO 8601 UTC).");
            if (c.NewDeadlineAt.Kind == DateTimeKind.Unspecified)
                throw Fail(c,
                    "UpdateCommitmentDeadline rejected: NewDeadlineAt has no timezone (DateTimeKind.Unspecified)",
                    "Supply the new deadline as an absolute UTC timestamp.");

            // OldDeadlineAt is read from the current state before Apply replaces it, so the event
            // records both the previous and the new UTC deadline.
            yield return new CommitmentDeadlineUpdated
            {
                ID = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created = DateTime.UtcNow,
                CreatedBy = c.CreatedBy,
                OldDeadlineAt = this.DeadlineAt,
                NewDeadlineAt = c.NewDeadlineAt.ToUniversalTime(),
                UpdatedByUser = c.UpdatedByUser,
                Reason = c.Reason
            };
        }

        public void Apply(CommitmentCreated e)
        {
            this.OpportunityAggregateID = e.OpportunityAggregateID;
            this.CompanyAggregateID = e.CompanyAggregateID;
            this.CompanyCode = e.CompanyCode;
            this.ContactID = e.ContactID;
            this.ContactName = e.ContactName;
            this.ContactEmail = e.ContactEmail;
            this.Description = e.Description;
            this.DeadlineAt = e.DeadlineAt;
            this.SourceEmailID = e.SourceEmailID;
            this.SourceEmailSubject = e.SourceEmailSubject;
            this.ExtractedText = e.ExtractedText;
            this.ExtractionConfidence = e.ExtractionConfidence;
            // Every created commitment starts Active, the only status the other three handlers
            // accept.
            this.Status = CommitmentStatus.Active;
        }

        /// <summary>
        /// No handler here moves a commitment out of Fulfilled or Cancelled, since fulfilling,
        /// cancelling and changing the deadline all require Active.
        /// </summary>
        public void Apply(CommitmentFulfilled e)
        {
            this.Status = CommitmentStatus.Fulfilled;
        }

        public void Apply(CommitmentCancelled e)
        {
            this.Status = CommitmentStatus.Cancelled;
        }

        public void Apply(CommitmentDeadlineUpdated e)
        {
            this.DeadlineAt = e.NewDeadlineAt;
        }

        /// <summary>
        /// Throws rather than returns, so it has to run before a handler yields its event. The
        /// message includes the aggregate ID and the current status.
        /// </summary>
        private void RequireActive(DomainCommand c, string operation)
        {
            if (Status != CommitmentStatus.Active)
                throw Fail(c,
                    $"Cannot {operation}: commitment {c.AggregateID} is {Status}, not Active",
                    $"A commitment must be Active to be {operation}d. This one is {Status} — resolve its existing state before attempting this operation.");
        }

        /// <summary>
        /// Returns the exception instead of throwing it, so callers write throw Fail(...). The
        /// detail text adds the command type, the author, the current status and at most the first
        /// 60 characters of the current description; for example, a 100-character description
        /// appears as its first 60 characters followed by "...".
        /// </summary>
        private SimpleFriendlyException Fail(DomainCommand c, string friendlyMessage, string suggestedAction)
        {
            var detail = $"{friendlyMessage}. AggregateID={c.AggregateID}, CommandType={c.GetType().Name}, " +
                         $"CreatedBy={c.CreatedBy ?? "(null)"}, CurrentStatus={this.Status}, " +
                         $"CurrentDescription={(this.Description.Length > 60 ? this.Description.Substring(0, 60) + "..." : this.Description)}";
            return new SimpleFriendlyException(friendlyMessage, suggestedAction, detail, null, null);
        }
    }
}
