/*
 * Moves the deadline of the commitment named by AggregateID to NewDeadlineAt, recording a reason
 * and the user who changed it.
 */
using TELTATRO.CQRS.Core.Base;
using System;
using System.ComponentModel.DataAnnotations;

namespace TELTATRO.CRM.Core.Domain.Commitment.Commands
{
    public class UpdateCommitmentDeadline : DomainCommand
    {
        #region Additional Properties

        [Required]
        public DateTime NewDeadlineAt { get; set; }
        [Required]
        public string Reason { get; set; }
        [Required]
        public string UpdatedByUser { get; set; } = "";

        #endregion
    }
}
