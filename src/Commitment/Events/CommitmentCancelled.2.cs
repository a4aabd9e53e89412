using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CRM.Core.Domain.Commitment.Events
{
    /// <summary>
    /// CancelledBy defaults to empty; Reason may be null.
    /// </summary>
    public class CommitmentCancelled : DomainEvent
    {
        public DateTime CancelledAt { get; set; }
        public string CancelledBy { get; set; } = "";
        public string Reason { get; set; }
    }
}
