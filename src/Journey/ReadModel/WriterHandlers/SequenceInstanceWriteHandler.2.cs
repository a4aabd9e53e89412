using System.Threading.Tasks;
using TELTATRO.CQRS.Core.ReadModel;
using TELTATRO.Data.Core.Repositories;
using TELTATRO.CRM.Core.Domain.Journey.Events;
using TELTATRO.CRM.Core.Model;
using Newtonsoft.Json;

namespace TELTATRO.CRM.Core.Domain.Journey.ReadModel.WriterHandlers
{
    /// <summary>
    /// Read model projection per sequence. Every handler but Assigned skips silently when the row
    /// is missing, so events arriving before SequenceAssigned are lost, not queued.
    /// </summary>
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
        private readonly IEntityRepositoryCache<SequenceInstance, System.Guid> _repositoryCache;

        public SequenceInstanceWriteHandler(IEntityRepositoryCache<SequenceInstance, System.Guid> repositoryCache)
        {
            _repositoryCache = repositoryCache;
        }

        public async Task Apply(SequenceAssigned e, string tenantCode)
        {
            var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);
            var entity = new SequenceInstance
            {
                _id = e.AggregateID,
                OpportunityAggregateID = e.OpportunityAggregateID,
                SequenceTemplateID = e.SequenceTemplateID,
                TemplateName = e.TemplateName,
                ContactID = e.ContactID,
                TotalSteps = e.TotalSteps,
                CustomNotes = e.CustomNotes,
                CurrentStep = e.StartingStep,
                StepStatus = "PendingDraft",
                Steps = JsonConvert.SerializeObject(e.Steps),
                FollowUpCount = 0,
                IsActive = true,
                DateCreated = e.Created,
                DateUpdated = e.Created,
                UpdatedBy = e.CreatedBy
            };
            // Upsert rather than insert, so replaying SequenceAssigned resets the row to its
            // starting state instead of failing on a duplicate.
            await repo.Upsert(entity);
        }

        public async Task Apply(SequenceStepEntered e, string tenantCode)
        {
            var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);
            var entity = await repo.GetByID(e.AggregateID);
            if (entity is null) return;
            entity.CurrentStep = e.StepNumber;
            entity.StepStatus = "PendingDraft";
            // Entering a step resets the follow-up counter, so FollowUpCount always counts
            // follow-ups within the current step only.
            entity.FollowUpCount = 0;
            entity.DateUpdated = e.Created;
            entity.UpdatedBy = e.CreatedBy;
            await repo.Update(entity);
        }

        /// <summary>
        /// Left empty on purpose: the row follows SequenceStepEntered, and writing here too would
        /// put two sources on CurrentStep.
        /// </summary>
        public async Task Apply(SequenceAdvanced e, string tenantCode) 
        {
            // Immutable audit record. Current state is tracked via SequenceStepEntered.
        }

        public async Task Apply(SequencePaused e, string tenantCode) =>
            await UpdateStatus(tenantCode, e.AggregateID, "Paused", e.Created, e.CreatedBy);

        /// <summary>
        /// Resume always goes back to PendingDraft, even if the sequence was paused while
        /// FollowUpDue.
        /// </summary>
        public async Task Apply(SequenceResumed e, string tenantCode) =>
            await UpdateStatus(tenantCode, e.AggregateID, "PendingDraft", e.Created, e.CreatedBy);

        public async Task Apply(SequenceCompleted e, string tenantCode) =>
            await UpdateStatus(tenantCode, e.AggregateID, "Completed", e.Created, e.CreatedBy, false);

        public async Task Apply(SequenceCancelled e, string tenantCode) =>
            await UpdateStatus(tenantCode, e.AggregateID, "Cancelled", e.Created, e.CreatedBy, false);

        public async Task Apply(FollowUpQueued e, string tenantCode)
        {
            var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);
            var entity = await repo.GetByID(e.AggregateID);
            if (entity is null) return;
            // The count is taken from the event, not incremented, so a replayed event leaves the
            // same value.
            entity.FollowUpCount = e.FollowUpCount;
            entity.StepStatus = "FollowUpDue";
            entity.DateUpdated = e.Created;
            entity.UpdatedBy = e.CreatedBy;
            await repo.Update(entity);
        }

        /// <summary>
        /// isActive defaults to true, so pausing or resuming reactivates the row; only Completed
        /// and Cancelled pass false.
        /// </summary>
        private async Task UpdateStatus(string tenantCode, System.Guid aggID,
            string status, System.DateTime created, string createdBy, bool isActive = true)
        {
            var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);
            var entity = await repo.GetByID(aggID);
            if (entity is null) return;
            entity.StepStatus = status;
            entity.IsActive = isActive;
            entity.DateUpdated = created;
            entity.UpdatedBy = createdBy;
            await repo.Update(entity);
        }

        public async Task Apply(CustomStepInserted e, string tenantCode)
        {
            var repo = await _repositoryCache.GetRepositoryForTenant(tenantCode);
            var entity = await repo.GetByID(e.AggregateID);
            if (entity is null) return;
            
            // The whole step list is replaced from the event, not merged, and TotalSteps follows
            // the event rather than the list length.
            entity.Steps = JsonConvert.SerializeObject(e.UpdatedSteps);
            entity.TotalSteps = e.NewTotalSteps;
            entity.DateUpdated = e.Created;
            entity.UpdatedBy = e.CreatedBy;
            
            await repo.Update(entity);
        }
    }
}
