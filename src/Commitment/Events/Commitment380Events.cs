using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.Commitment.Events
{
    /// <summary>
    /// A new 380 degree commitment has been created.
    /// Aggregate may eventually be linked to an opportunity or lead, but not required at creation.
    /// </summary>
    public class CommitmentCreated : DomainEvent
    {
        /// <summary>
        /// Both links are nullable, so a commitment can be created with neither an opportunity nor
        /// a company.
        /// </summary>
        public Guid? OpportunityAggregateID { get; set; }
        public Guid? CompanyAggregateID { get; set; }
        public string CompanyCode { get; set; } // denormalized for list/report queries

        public Guid? ContactID { get; set; }
        public string ContactName { get; set; }
        public string ContactEmail { get; set; }

        public string Description { get; set; } = "";
        /// <summary>
        /// No default is set, so a deadline the caller leaves unset stays at DateTime's minimum
        /// value.
        /// </summary>
        public DateTime DeadlineAt { get; set; }

        public string SourceEmailID { get; set; }
        public string SourceEmailSubject { get; set; }
        public string ExtractedText { get; set; }
        /// <summary>
        /// Nullable, so a missing score stays distinct from a score of zero.
        /// </summary>
        public decimal? ExtractionConfidence { get; set; }
    }

    /// <summary>
    /// A commitment's deadline date was changed.
    /// Old date is preserved on the event for audit trail.
    /// </summary>
    public class CommitmentDeadlineUpdated : DomainEvent
    {
        /// <summary>
        /// Carries the previous deadline with the new one, so the change can be read from this
        /// event alone.
        /// </summary>
        public DateTime OldDeadlineAt { get; set; }
        public DateTime NewDeadlineAt { get; set; }
        public string Reason { get; set; }
        public string UpdatedByUser { get; set; } = "";
    }

    /// <summary>
    /// A commitment was fulfilled.
    /// </summary>
    public class CommitmentFulfilled : DomainEvent
    {
        public DateTime FulfilledAt { get; set; }
        public string FulfillmentEvidence { get; set; }
        public string FulfilledBy { get; set; } = "";
    }
}
