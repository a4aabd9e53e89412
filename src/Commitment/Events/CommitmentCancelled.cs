/*
 * Payload recording when and by whom an active commitment was cancelled, with an optional reason.
 */
using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.Commitment.Events
{
    public class CommitmentCancelled : DomainEvent
    {
        public DateTime CancelledAt { get; set; }
        public string CancelledBy { get; set; } = "";
        public string? Reason { get; set; }
    }
}
