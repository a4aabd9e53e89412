/*
 * Event recording a deadline change on a commitment, carrying OldDeadlineAt alongside
 * NewDeadlineAt, together with the reason and the user who made the change.
 */
using TELTATRO.CQRS.Core.Base;
using System;
using System.ComponentModel.DataAnnotations;

namespace TELTATRO.CRM.Core.Domain.Commitment.Events
{
    public class CommitmentDeadlineUpdated : DomainEvent
    {
        #region Additional Properties

        [Required]
        public DateTime OldDeadlineAt { get; set; }
        [Required]
        public DateTime NewDeadlineAt { get; set; }
        [Required]
        public string Reason { get; set; }
        [Required]
        public string UpdatedByUser { get; set; } = "";

        #endregion
    }
}
