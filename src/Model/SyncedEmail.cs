/*
 * Holds one synced email's read-model fields: message identity and headers, body, the contact and
 * organisation it was matched to, how it was sorted, and the opportunity it was linked to, with
 * that link's time, confidence, source and reason.
 */
namespace TELTATRO.CRM.Core.Model;

/// <summary>
/// Read-model row of a synced email, keyed by the email's aggregate ID. Written by
/// SyncedEmailWriteHandler; enums are stored by their names.
/// </summary>
public class SyncedEmail
{
    public Guid _id { get; set; }
    public string? GraphMessageID { get; set; }
    public string? Subject { get; set; }
    public string? FromEmail { get; set; }
    public string? FromName { get; set; }
    public string? ToEmails { get; set; }
    public string? CcEmails { get; set; }
    public string? BodyPreview { get; set; }
    public string? BodyHTML { get; set; }
    public string? Direction { get; set; }
    public DateTime ReceivedDateUTC { get; set; }
    public string? ConversationID { get; set; }
    public string? WebLink { get; set; }
    public bool HasAttachments { get; set; }
    /// <summary>
    /// The match, sort and link fields are nullable, so they stay null on a row until a writer sets
    /// them.
    /// </summary>
    public Guid? MatchedContactID { get; set; }
    public string? MatchedOrgCode { get; set; }
    public string? Status { get; set; }
    public string? SortedAs { get; set; }
    public Guid? SortedEntityID { get; set; }
    public string? ProcessingNotes { get; set; }
    public string? ProposedActions { get; set; }
    public int? Confidence { get; set; }
    public Guid? LinkedOpportunityID { get; set; }
    public DateTime? LinkedAt { get; set; }
    public int? LinkConfidence { get; set; }
    public string? LinkSource { get; set; }
    public string? LinkReason { get; set; }
    public string? CreatedBy { get; set; }
    public DateTime DateCreated { get; set; }
    public DateTime DateUpdated { get; set; }
}
