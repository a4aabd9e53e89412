/*
 * Keeps the per-tenant SequenceInstance read model in step with sequence events. SequenceAssigned
 * creates the record keyed by the aggregate ID; every later event resolves the same tenant's
 * repository, loads that record by aggregate ID and overwrites selected fields, returning quietly
 * when no record exists. So an assignment must be handled before the other events can affect
 * anything. StepStatus is a plain string set to PendingDraft, FollowUpDue, Paused, Completed or
 * Cancelled, and each write stamps DateUpdated and UpdatedBy from the event.
 */
using TELTATRO.CQRS.Core.ReadModel;
using TELTATRO.CRM.Core.Domain.Journey.Events;
using TELTATRO.CRM.Core.Model;
using TELTATRO.Data.Core.Repositories;
using Newtonsoft.Json;

namespace TELTATRO.CRM.Core.Domain.Journey.ReadModel.WriterHandlers;

public class SequenceInstanceWriteHandler :
    ISubscribeToAsync<SequenceAssigned>,
    ISubscribeToAsync<SequenceStepEntered>,
    ISubscribeToAsync<SequenceAdvanced>,
    ISubscribeToAsync<SequencePaused>,
    ISubscribeToAsync<SequenceResumed>,
    ISubscribeToAsync<FollowUpQueued>,
    ISubscribeToAsync<SequenceCompleted>,
    ISubscribeToAsync<SequenceCancelled>,
    ISubscribeToAsync<CustomStepInserted>
{
    readonly IEntityRepositoryCache<SequenceInstance, Guid>  _repositoryCache;

    public SequenceInstanceWriteHandler(IEntityRepositoryCache<SequenceInstance, Guid> repositoryCache)
    {
        _repositoryCache = repositoryCache;
    }

    public async Task Apply(SequenceAssigned e, string tenantCode)
    {
        var repo    = await _repositoryCache.GetRepositoryForTenant(tenantCode);
        // The record's _id is the aggregate ID, which is what GetByID uses in every later handler;
        // the step list is stored as a JSON string, not as structured data.
        var instance = new SequenceInstance
        {
            _id                  = e.AggregateID,
            OpportunityAggregateID = e.OpportunityAggregateID,
            SequenceTemplateID    = e.SequenceTemplateID,
            TemplateName          = e.TemplateName,
            ContactID             = e.ContactID,
            TotalSteps            = e.TotalSteps,
            CustomNotes           = e.CustomNotes,
            CurrentStep           = e.StartingStep,
            StepStatus            = "PendingDraft",
            Steps                 = JsonConvert.SerializeObject(e.Steps),
            FollowUpCount         = 0,
            IsActive              = true,
            DateCreated          = e.Created,
            DateUpdated          = e.Created,
            UpdatedBy            = e.CreatedBy,
        };
        // Upsert keyed by _id, so handling the same assignment again replaces the record, progress
        // included, rather than adding a second one.
        await repo.Upsert(instance, false);
    }

    public async Task Apply(SequenceStepEntered e, string tenantCode)
    {
        var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);
        var existing = await repo.GetByID(e.AggregateID);
        // An event for an instance with no record is dropped without error, so events handled
        // before SequenceAssigned change nothing.
        if (existing == null) return;

        existing.CurrentStep  = e.StepNumber;
        existing.StepStatus   = "PendingDraft";
        // Entering a step resets the follow-up count, so the count applies to the current step
        // only.
        existing.FollowUpCount = 0;
        existing.DateUpdated  = e.Created;
        existing.UpdatedBy    = e.CreatedBy;
        await repo.Update(existing);
    }

    public async Task Apply(SequenceAdvanced e, string tenantCode)
    {
    }

    public async Task Apply(SequencePaused e, string tenantCode)
        => await UpdateStatus(tenantCode, e.AggregateID, "Paused", e.Created, e.CreatedBy);

    public async Task Apply(SequenceResumed e, string tenantCode)
        => await UpdateStatus(tenantCode, e.AggregateID, "PendingDraft", e.Created, e.CreatedBy);

    public async Task Apply(SequenceCompleted e, string tenantCode)
        => await UpdateStatus(tenantCode, e.AggregateID, "Completed", e.Created, e.CreatedBy, isActive: false);

    public async Task Apply(SequenceCancelled e, string tenantCode)
        => await UpdateStatus(tenantCode, e.AggregateID, "Cancelled", e.Created, e.CreatedBy, isActive: false);

    public async Task Apply(FollowUpQueued e, string tenantCode)
    {
        var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);
        var existing = await repo.GetByID(e.AggregateID);
        if (existing == null) return;

        // The count is copied from the event rather than incremented, so handling the same event
        // twice leaves it unchanged.
        existing.FollowUpCount = e.FollowUpCount;
        existing.StepStatus    = "FollowUpDue";
        existing.DateUpdated   = e.Created;
        existing.UpdatedBy     = e.CreatedBy;
        await repo.Update(existing);
    }

    public async Task Apply(CustomStepInserted e, string tenantCode)
    {
        var repo     = await _repositoryCache.GetRepositoryForTenant(tenantCode);
        var existing = await repo.GetByID(e.AggregateID);
        if (existing == null) return;

        // The whole step list and total are replaced from the event, not patched; a step inserted
        // before the current one moves the current step's number up with it.
        existing.Steps      = JsonConvert.SerializeObject(e.UpdatedSteps);
        existing.TotalSteps = e.NewTotalSteps;
        if (e.AfterStep < existing.CurrentStep)
            existing.CurrentStep++;
        existing.DateUpdated = e.Created;
        existing.UpdatedBy  = e.CreatedBy;
        await repo.Update(existing);
    }

    /// <summary>
    /// isActive defaults to true, so Paused and Resumed both mark the instance active; only
    /// Completed and Cancelled pass false.
    /// </summary>
    async Task UpdateStatus(string tenantCode, Guid aggID, string status, DateTime created, string? createdBy, bool isActive = true)
    {
        var repo     = await _repositoryCache.GetRepositoryForTenant(tenantCode);
        var existing = await repo.GetByID(aggID);
        if (existing == null) return;
        existing.StepStatus  = status;
        existing.IsActive    = isActive;
        existing.DateUpdated = created;
        existing.UpdatedBy   = createdBy;
        await repo.Update(existing);
    }
}
