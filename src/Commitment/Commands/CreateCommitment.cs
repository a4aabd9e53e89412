/*
 * Command to create a commitment tied to a company and contact, with a deadline, a description,
 * and the source email, extracted text and extraction confidence it came from.
 */
using TELTATRO.CQRS.Core.Base;
using System;
using System.ComponentModel.DataAnnotations;

namespace TELTATRO.CRM.Core.Domain.Commitment.Commands
{
    public class CreateCommitment : DomainCommand
    {
        #region Additional Properties

        /// <summary>
        /// The only property here without [Required], so company-direct commitments can leave it
        /// null.
        /// </summary>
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
        /// <summary>
        /// [Required] cannot reject an unset DateTime, because it is never null; an unset deadline
        /// arrives as DateTime.MinValue.
        /// </summary>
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
        [Required]
        public decimal? ExtractionConfidence { get; set; }

        #endregion
    }
}
