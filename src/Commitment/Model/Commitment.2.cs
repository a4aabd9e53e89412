using TELTATRO.CQRS.Core.Base;
using TELTATRO.CQRS.Core.CQRS;
using TELTATRO.CRM.Core.Domain.Commitment.Commands;
using TELTATRO.CRM.Core.Domain.Commitment.Events;
using TELTATRO.CRM.Core.Domain.Commitment.Model.CommitmentParts;
using TELTATRO.Common.ErrorHandling.Exceptions;

namespace TELTATRO.CRM.Core.Domain.Commitment.Model
{
    /// <summary>
    /// Event-sourced promise to a contact. Status moves from Active to Fulfilled or Cancelled, and
    /// only an Active commitment accepts further commands.
    /// </summary>
    public class Commitment :
        Aggregate,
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
        public string CompanyCode { get; set; }
        public Guid? ContactID { get; set; }
        public string ContactName { get; set; }
        public string ContactEmail { get; set; }
        public string Description { get; set; } = "";
        public DateTime DeadlineAt { get; set; }
        public CommitmentStatus Status { get; set; }

        public string SourceEmailID { get; set; }
        public string SourceEmailSubject { get; set; }
        public string ExtractedText { get; set; }
        public decimal? ExtractionConfidence { get; set; }

        #region Command handlers

        public IEnumerable<DomainEvent> Handle(CreateCommitment c)
        {
            if (string.IsNullOrWhiteSpace(c.Description))
                throw Fail(c, "CreateCommitment rejected: Description is empty",
                    "Provide a non-empty description of what was promised.");
            // default(DateTime) is the year-1 minimum, so an unset deadline is rejected rather
            // than stored as a real date.
            if (c.DeadlineAt == default)
                throw Fail(c, "CreateCommitment rejected: DeadlineAt is the default DateTime value",
                    "Supply a concrete deadline (ISO 8601 UTC).");
            // Utc and Local kinds are both accepted; Local is converted with the server's zone by
            // ToUniversalTime below.
            if (c.DeadlineAt.Kind == DateTimeKind.Unspecified)
                throw Fail(c, "CreateCommitment rejected: DeadlineAt has no timezone (DateTimeKind.Unspecified)",
                    "Supply DeadlineAt as an absolute UTC timestamp — the server will not assume local time.");

            // Null means unlinked; Guid.Empty is rejected so an empty ID never stands for "no
            // link".
            if (c.OpportunityAggregateID.HasValue && c.OpportunityAggregateID.Value == Guid.Empty)
                throw Fail(c, "CreateCommitment rejected: OpportunityAggregateID is Guid.Empty",
                    "Pass null to leave the commitment unlinked; do not pass the empty guid.");
            if (c.CompanyAggregateID.HasValue && c.CompanyAggregateID.Value == Guid.Empty)
                throw Fail(c, "CreateCommitment rejected: CompanyAggregateID is Guid.Empty",
                    "Pass null to leave the commitment unlinked; do not pass the empty guid.");
            if (c.ContactID.HasValue && c.ContactID.Value == Guid.Empty)
                throw Fail(c, "CreateCommitment rejected: ContactID is Guid.Empty",
                    "Pass null to leave the commitment unlinked; do not pass the empty guid.");

            yield return new CommitmentCreated()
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

        /// <summary>
        /// The timestamp is the server's handling time; the command gives no fulfilment time.
        /// </summary>
        public IEnumerable<DomainEvent> Handle(FulfillCommitment c)
        {
            RequireActive(c, "fulfill");

            yield return new CommitmentFulfilled()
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

            yield return new CommitmentCancelled()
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
            // Checked first, so an inactive commitment reports its state even when the new
            // deadline is also invalid.
            RequireActive(c, "update deadline of");

            if (c.NewDeadlineAt == default)
                throw Fail(c, "UpdateCommitmentDeadline rejected: NewDeadlineAt is the default DateTime value",
                    "Supply a concrete new deadline (ISO 8601 UTC).");
            if (c.NewDeadlineAt.Kind == DateTimeKind.Unspecified)
                throw Fail(c, "UpdateCommitmentDeadline rejected: NewDeadlineAt has no timezone (DateTimeKind.Unspecified)",
                    "Supply the new deadline as an absolute UTC timestamp.");

            yield return new CommitmentDeadlineUpdated()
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

        #endregion

        #region Event appliers

        public void Apply(CommitmentCreated e)
        {
            OpportunityAggregateID = e.OpportunityAggregateID;
            CompanyAggregateID = e.CompanyAggregateID;
            CompanyCode = e.CompanyCode;
            ContactID = e.ContactID;
            ContactName = e.ContactName;
            ContactEmail = e.ContactEmail;
            Description = e.Description;
            DeadlineAt = e.DeadlineAt;
            SourceEmailID = e.SourceEmailID;
            SourceEmailSubject = e.SourceEmailSubject;
            ExtractedText = e.ExtractedText;
            ExtractionConfidence = e.ExtractionConfidence;
            Status = CommitmentStatus.Active;
        }

        public void Apply(CommitmentFulfilled e)
        {
            Status = CommitmentStatus.Fulfilled;
        }

        public void Apply(CommitmentCancelled e)
        {
            Status = CommitmentStatus.Cancelled;
        }

        /// <summary>
        /// Replaces the deadline only; the status stays unchanged.
        /// </summary>
        public void Apply(CommitmentDeadlineUpdated e)
        {
            DeadlineAt = e.NewDeadlineAt;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Used before every command except creation; the operation text is put into both messages,
        /// for example "cancel" gives "to be cancelled".
        /// </summary>
        private void RequireActive(DomainCommand c, string operation)
        {
            if (Status != CommitmentStatus.Active)
            {
                throw Fail(c,
                    $"Cannot {operation}: commitment {c.AggregateID} is {Status}, not Active",
                    $"A commitment must be Active to be {operation}d. This one is {Status} — resolve its existing state before attempting this operation.");
            }
        }

        private SimpleFriendlyException Fail(DomainCommand c, string friendlyMessage, string suggestedAction)
        {
            // Description is cut to 60 characters plus "..." to keep diagnostics short;
            // Description defaults to empty, so Length is safe before creation.
            var issuesDiagnostics =
                $"{friendlyMessage}. " +
                $"AggregateID={c.AggregateID}, CommandType={c.GetType().Name}, " +
                $"CreatedBy={c.CreatedBy ?? "(null)"}, " +
                $"CurrentStatus={Status}, CurrentDescription={(Description.Length > 60 ? Description.Substring(0, 60) + "..." : Description)}";

            return new SimpleFriendlyException(friendlyMessage, suggestedAction, issuesDiagnostics);
        }

        #endregion
    }
}
