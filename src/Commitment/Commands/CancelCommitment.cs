/*
 * Cancels the commitment named by AggregateID; ArchiveCascadeHandler sends it for each active
 * commitment under an archived company or opportunity.
 */
using TELTATRO.CQRS.Core.Base;
using System.ComponentModel.DataAnnotations;

namespace TELTATRO.CRM.Core.Domain.Commitment.Commands
{
    public class CancelCommitment : DomainCommand
    {
        #region Additional Properties

        [Required]
        public string Reason { get; set; }
        [Required]
        public string CancelledBy { get; set; } = "";

        #endregion
    }
}
