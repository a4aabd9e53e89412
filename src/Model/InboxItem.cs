namespace TELTATRO.CRM.Core.Model;

/// <summary>
/// Read-model row of an inbox item, keyed by the item's aggregate ID. Written by
/// InboxItemWriteHandler; enums are stored by their names.
/// </summary>
public class InboxItem
{
    public Guid _id { get; set; }
    public string? NoteText { get; set; }
    public string? Source { get; set; }
    public string? Status { get; set; }
    public string? SortedAs { get; set; }
    public Guid? SortedEntityID { get; set; }
    public string? ProcessingNotes { get; set; }
    public string? ProposedActions { get; set; }
    public string? ConversationHistory { get; set; }
    public int? Confidence { get; set; }
    public string? CreatedBy { get; set; }
    public DateTime DateCreated { get; set; }
    public DateTime DateUpdated { get; set; }
}
