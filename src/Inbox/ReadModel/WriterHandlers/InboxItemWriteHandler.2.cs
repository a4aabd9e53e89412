using TELTATRO.CQRS.Core.ReadModel;
using TELTATRO.CRM.Core.Domain.Inbox.Events;
using TELTATRO.CRM.Core.Model;
using TELTATRO.Data.Core.Repositories;

#pragma warning disable CS1591
namespace TELTATRO.CRM.Core.Domain.Inbox.ReadModel.WriterHandlers
{
    /// <summary>
    /// Read model writer for events relating to Inbox topic items.
    /// </summary>
    public class InboxItemWriteHandler :
        ISubscribeToAsync<InboxItemCreated>,
        ISubscribeToAsync<InboxItemStatusUpdated>
    {
        /// <summary>
        /// Gives one repository per tenant; each event is written to the store of the tenant it
        /// belongs to.
        /// </summary>
        private readonly IEntityRepositoryCache<InboxItem, Guid> _repositoryCache;

        public InboxItemWriteHandler(
            IEntityRepositoryCache<InboxItem, Guid> repositoryCache)
        {
            _repositoryCache = repositoryCache;
        }

        /// <summary>
        /// Builds the stored record from the event alone. Because it uses Upsert, replaying the
        /// event overwrites the record and resets Status back to "New".
        /// </summary>
        public async Task Apply(InboxItemCreated e, string tenantCode)
        { 
             var repo = await _repositoryCache
                 .GetRepositoryForTenant(tenantCode);

            var inboxItem = new InboxItem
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

            await repo.Upsert(inboxItem);
        }

        /// <summary>
        /// Does nothing when no record exists for the aggregate, so an update that arrives before
        /// its creation is dropped rather than throwing.
        /// </summary>
        public async Task Apply(InboxItemStatusUpdated e, string tenantCode)
        {
            var repo = await _repositoryCache
                .GetRepositoryForTenant(tenantCode);
            var inboxItem = await repo.GetByID(e.AggregateID);

            if (inboxItem is null)
            {
                return;
            }
       
            // Enums are stored as their C# member names through ToString, not in camel case.
            inboxItem.Status = e.Status.ToString();
            inboxItem.SortedAs = e.SortedAs.ToString();
            inboxItem.SortedEntityID = e.SortedEntityID;
            inboxItem.ProcessingNotes = e.ProcessingNotes;
            inboxItem.ProposedActions = e.ProposedActions;
            inboxItem.ConversationHistory = e.ConversationHistory;
            inboxItem.Confidence = e.Confidence;
            // Takes the timestamp from the event rather than the current time, so replays keep the
            // original times.
            inboxItem.DateUpdated = e.Created;

            await repo.Update(inboxItem);
        }
    }
}
#pragma warning restore CS1591
