/*
 * Marks the commitment named by AggregateID as fulfilled, carrying the evidence text and who
 * fulfilled it.
 */
using TELTATRO.CQRS.Core.Base;
using System.ComponentModel.DataAnnotations;

namespace TELTATRO.CRM.Core.Domain.Commitment.Commands
{
    public class FulfillCommitment : DomainCommand
    {
        #region Additional Properties

        [Required]
        public string FulfillmentEvidence { get; set; }
        [Required]
        public string FulfilledBy { get; set; } = "";

        #endregion
    }
}
