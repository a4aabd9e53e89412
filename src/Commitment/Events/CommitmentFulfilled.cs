/*
 * Event recording that a commitment was fulfilled, with the time as FulfilledAt, the evidence text
 * and who fulfilled it.
 */
using TELTATRO.CQRS.Core.Base;
using System;
using System.ComponentModel.DataAnnotations;

namespace TELTATRO.CRM.Core.Domain.Commitment.Events
{
    public class CommitmentFulfilled : DomainEvent
    {
        #region Additional Properties

        [Required]
        public DateTime FulfilledAt { get; set; }
        [Required]
        public string FulfillmentEvidence { get; set; }
        [Required]
        public string FulfilledBy { get; set; } = "";

        #endregion
    }
}
