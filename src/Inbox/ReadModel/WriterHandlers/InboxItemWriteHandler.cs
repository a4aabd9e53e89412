/*
 * Keeps a per-tenant read-model row for each inbox item in step with its events. A creation event
 * writes a new row keyed by the aggregate ID, with status New and sort type None. A status event
 * loads that row and overwrites every sorting field. Enums are stored as their names, and row
 * timestamps come from the event's Created time rather than the clock.
 */
using TELTATRO.CQRS.Core.ReadModel;
using TELTATRO.CRM.Core.Domain.Inbox.Events;
using TELTATRO.CRM.Core.Model;
using TELTATRO.Data.Core.Repositories;

namespace TELTATRO.CRM.Core.Domain.Inbox.ReadModel.WriterHandlers;

public class InboxItemWriteHandler :
    ISubscribeToAsync<InboxItemCreated>,
    ISubscribeToAsync<InboxItemStatusUpdated>
{
    private readonly IEntityRepositoryCache<InboxItem, Guid> _repositoryCache;

    public InboxItemWriteHandler(IEntityRepositoryCache<InboxItem, Guid> repositoryCache)
    {
        _repositoryCache = repositoryCache;
    }

    public async Task Apply(InboxItemCreated e, string tenantCode)
    {
        var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);

        var item = new InboxItem
        {
            _id = e.AggregateID,
            NoteText = e.NoteText,
            Source = e.Source.ToString(),
            Status = "New",
            SortedAs = "None",
            CreatedBy = e.CreatedBy,
            DateCreated = e.Created,
            DateUpdated = e.Created
        };

        await repo.Upsert(item);
    }

    public async Task Apply(InboxItemStatusUpdated e, string tenantCode)
    {
        var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);
        var item = await repo.GetByID(e.AggregateID);
        // A status event whose row does not exist yet is dropped, so the creation event must be
        // handled first.
        if (item is null) return;

        item.Status = e.Status.ToString();
        item.SortedAs = e.SortedAs.ToString();
        item.SortedEntityID = e.SortedEntityID;
        item.ProcessingNotes = e.ProcessingNotes;
        item.ProposedActions = e.ProposedActions;
        item.ConversationHistory = e.ConversationHistory;
        item.Confidence = e.Confidence;
        item.DateUpdated = e.Created;

        await repo.Update(item);
    }
}
