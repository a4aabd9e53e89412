/*
 * Event recording a new commitment, with the same properties as CreateCommitment: owning company,
 * contact, opportunity, deadline, description, and the source email with its extracted text.
 */
using TELTATRO.CQRS.Core.Base;
using System;
using System.ComponentModel.DataAnnotations;

namespace TELTATRO.CRM.Core.Domain.Commitment.Events
{
    public class CommitmentCreated : DomainEvent
    {
        #region Additional Properties

        [Required]
        public Guid? OpportunityAggregateID { get; set; }
        [Required]
        public Guid? CompanyAggregateID { get; set; }
        [Required]
        public string CompanyCode { get; set; }
        [Required]
        public Guid? ContactID { get; set; }
        [Required]
        public string ContactName { get; set; }
        [Required]
        public string ContactEmail { get; set; }
        [Required]
        public DateTime DeadlineAt { get; set; }
        [Required]
        public string Description { get; set; } = "";
        [Required]
        public string SourceEmailID { get; set; }
        [Required]
        public string SourceEmailSubject { get; set; }
        [Required]
        public string ExtractedText { get; set; }
        /// <summary>
        /// Nullable so that [Required] can reject a missing value; a plain decimal would default to
        /// 0 and always pass.
        /// </summary>
        [Required]
        public decimal? ExtractionConfidence { get; set; }

        #endregion
    }
}
