using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.Commitment.Commands
{
    /// <summary>
    /// Creates a new 380 degree commitment.
    /// Signature anchors on DomainCommand's standard pattern (ID, CreatedBy, AggregateID).
    /// Caller supplies the commitment's deadline as an absolute datetime.
    /// </summary>
    public class CreateCommitment : DomainCommand
    {
        /// <summary>
        /// Leave this null for a company-level commitment; the company archive cascade cancels only
        /// commitments whose opportunity link is null.
        /// </summary>
        public Guid? OpportunityAggregateID { get; set; }
        public Guid? CompanyAggregateID { get; set; }
        public string CompanyCode { get; set; }

        public Guid? ContactID { get; set; }
        public string ContactName { get; set; }
        public string ContactEmail { get; set; }

        public string Description { get; set; } = "";
        public DateTime DeadlineAt { get; set; }

        public string SourceEmailID { get; set; }
        public string SourceEmailSubject { get; set; }
        public string ExtractedText { get; set; }
        public decimal? ExtractionConfidence { get; set; }
    }

    /// <summary>
    /// Updates the deadline of an existing commitment.
    /// Aggregate ID is the commitment's own ID, carried in AggregateID via the DomainCommand base.
    /// </summary>
    public class UpdateCommitmentDeadline : DomainCommand
    {
        /// <summary>
        /// The commitment being changed is named by AggregateID from the base class, not by a field
        /// here.
        /// </summary>
        public DateTime NewDeadlineAt { get; set; }
        public string Reason { get; set; }
        public string UpdatedByUser { get; set; } = "";
    }

    /// <summary>
    /// Marks a commitment as fulfilled.
    /// </summary>
    public class FulfillCommitment : DomainCommand
    {
        public string FulfillmentEvidence { get; set; }
        public string FulfilledBy { get; set; } = "";
    }

    /// <summary>
    /// Cancels a commitment.
    /// Used by the archive cascade.
    /// </summary>
    public class CancelCommitment : DomainCommand
    {
        /// <summary>
        /// From the archive cascade, Reason starts with "Cascaded from" and CancelledBy is the
        /// archiving user, or "cascade" when none is recorded.
        /// </summary>
        public string Reason { get; set; }
        public string CancelledBy { get; set; } = "";
    }
}
