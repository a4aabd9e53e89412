/*
 * Holds one commitment's read-model fields: the company, opportunity and contact it is owed to,
 * its deadline and status, the email it was extracted from, and who fulfilled or cancelled it and
 * when.
 */
using TELTATRO.CRM.Core.Domain.Commitment.Model.CommitmentParts;

namespace TELTATRO.CRM.Core.Model;

/// <summary>
/// Read-model row of a commitment, keyed by the commitment's aggregate ID. Written by
/// CommitmentWriteHandler.
/// </summary>
public class Commitment
{
    public Guid _id { get; set; }
    public Guid? OpportunityAggregateID { get; set; }
    public Guid? CompanyAggregateID { get; set; }
    public string? CompanyCode { get; set; }
    public Guid? ContactID { get; set; }
    public string? ContactName { get; set; }
    public string? ContactEmail { get; set; }
    public string? Description { get; set; }
    /// <summary>
    /// DeadlineAt and Status are not nullable, so a row written without them holds the type's
    /// default value rather than null.
    /// </summary>
    public DateTime DeadlineAt { get; set; }
    public CommitmentStatus Status { get; set; }
    public string? SourceEmailID { get; set; }
    public string? SourceEmailSubject { get; set; }
    public string? ExtractedText { get; set; }
    public decimal? ExtractionConfidence { get; set; }
    public DateTime? FulfilledAt { get; set; }
    public string? FulfilledBy { get; set; }
    public string? FulfillmentEvidence { get; set; }
    public DateTime? CancelledAt { get; set; }
    public string? CancelledBy { get; set; }
    public string? CancelledReason { get; set; }
    public DateTime DateCreated { get; set; }
    public string? UpdatedBy { get; set; }
}
