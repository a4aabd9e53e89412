/*
 * Checks that synced-email and inbox-item commands show up in their read rows, with enum values
 * stored as their names and unset sort fields starting at New and None. The email test also shows
 * that a status update replaces the sort fields as a whole, while the link fields set by a
 * separate command are kept.
 */
using TELTATRO.CRM.Core.Domain.EmailSync.Commands;
using TELTATRO.CRM.Core.Domain.EmailSync.Model.EmailSyncParts;
using TELTATRO.CRM.Core.Domain.Inbox.Commands;
using TELTATRO.CRM.Core.Domain.Inbox.Model.InboxParts;
using TELTATRO.CRM.Core.Model;

namespace TELTATRO.CRM.Core.Tests;

public class EmailSyncInboxTests
{
    private readonly Crm _crm = new();
    private readonly Guid _id = Guid.NewGuid();

    [Fact]
    public async Task SyncedEmail_CreateUpdateStatusAndLink()
    {
        var opp = Guid.NewGuid();
        await _crm.Send(new CreateSyncedEmail { AggregateID = _id, Subject = "Pricing", FromEmail = "a@b", Direction = EmailDirection.Outbound });
        var email = await _crm.Row<SyncedEmail>(_id);
        // Direction is stored as the enum name, and a new email starts as New and sorted as None.
        Assert.Equal(("Pricing", "Outbound", "New", "None"), (email!.Subject, email.Direction, email.Status, email.SortedAs));

        await _crm.Send(new UpdateSyncedEmailStatus { AggregateID = _id, Status = EmailSyncStatus.Sorted, SortedAs = SortedAsType.Opportunity, SortedEntityID = opp, Confidence = 80 });
        await _crm.Send(new LinkEmailToOpportunity { AggregateID = _id, OpportunityAggregateID = opp, Confidence = 95, LinkSource = "agent" });
        await _crm.Send(new UpdateSyncedEmailStatus { AggregateID = _id, Status = EmailSyncStatus.Sorted, SortedAs = SortedAsType.Opportunity, ProcessingNotes = "checked" });

        email = await _crm.Row<SyncedEmail>(_id);
        // The last status update sent no SortedEntityID or Confidence, so both are null rather
        // than still holding the opportunity and 80.
        Assert.Equal(("Sorted", "Opportunity", null, null, "checked"), (email!.Status, email.SortedAs, email.SortedEntityID, email.Confidence, email.ProcessingNotes));
        // The link fields come only from LinkEmailToOpportunity and survive the later status
        // update.
        Assert.Equal((opp, 95, "agent"), (email.LinkedOpportunityID, email.LinkConfidence, email.LinkSource));
    }

    [Fact]
    public async Task InboxItem_CreateAndUpdateStatus()
    {
        await _crm.Send(new CreateInboxItem { AggregateID = _id, NoteText = "Call Ada", Source = InboxItemSource.Voice });
        var item = await _crm.Row<InboxItem>(_id);
        Assert.Equal(("Call Ada", "Voice", "New", "None"), (item!.NoteText, item.Source, item.Status, item.SortedAs));

        await _crm.Send(new UpdateInboxItemStatus { AggregateID = _id, Status = InboxItemStatus.Sorted, SortedAs = SortedAsType.Contact, ConversationHistory = "[]", Confidence = 70 });

        item = await _crm.Row<InboxItem>(_id);
        // ConversationHistory is stored as the text given, and Confidence as the number sent.
        Assert.Equal(("Sorted", "Contact", "[]", 70), (item!.Status, item.SortedAs, item.ConversationHistory, item.Confidence));
    }
}
