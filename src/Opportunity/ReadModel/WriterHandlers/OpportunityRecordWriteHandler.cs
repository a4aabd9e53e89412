/*
 * Keeps the per-tenant OpportunityRecord read model in step with opportunity events. Creation
 * writes the row keyed by the aggregate ID with its company; archiving loads that row and flags
 * it, returning quietly when no row exists. The archive cascade reads these rows to find a
 * company's live opportunities.
 */
using TELTATRO.CQRS.Core.ReadModel;
using TELTATRO.CRM.Core.Domain.Opportunity.Events;
using TELTATRO.CRM.Core.Model;
using TELTATRO.Data.Core.Repositories;

namespace TELTATRO.CRM.Core.Domain.Opportunity.ReadModel.WriterHandlers;

public class OpportunityRecordWriteHandler :
    ISubscribeToAsync<OpportunityCreated>,
    ISubscribeToAsync<OpportunityArchived>
{
    private readonly IEntityRepositoryCache<OpportunityRecord, Guid> _repositoryCache;

    public OpportunityRecordWriteHandler(IEntityRepositoryCache<OpportunityRecord, Guid> repositoryCache)
    {
        _repositoryCache = repositoryCache;
    }

    public async Task Apply(OpportunityCreated e, string tenantCode)
    {
        var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);

        await repo.Upsert(new OpportunityRecord
        {
            _id = e.AggregateID,
            CompanyAggregateID = e.CompanyAggregateID
        });
    }

    public async Task Apply(OpportunityArchived e, string tenantCode)
    {
        var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);
        var record = await repo.GetByID(e.AggregateID);
        if (record is null) return;

        record.IsArchived = true;

        await repo.Update(record);
    }
}
