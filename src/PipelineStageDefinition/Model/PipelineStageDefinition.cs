using System.Collections.Generic;
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CQRS.Core.CQRS;
using TELTATRO.CRM.Core.Domain.PipelineStageDefinition.Commands;
using TELTATRO.CRM.Core.Domain.PipelineStageDefinition.Events;
using TELTATRO.CQRS.Core.Exceptions;
using StageDefParts = TELTATRO.CRM.Core.Domain.PipelineStageDefinition.Model.PipelineStageDefinitionParts;

namespace TELTATRO.CRM.Core.Domain.PipelineStageDefinition.Model
{
    /// <summary>
    /// Event-sourced stage settings: handlers only emit events and never read current state, so
    /// every rule here lives in the appliers.
    /// </summary>
    public class PipelineStageDefinition :
        Aggregate,
        IHandleCommand<CreatePipelineStageDefinition>,
        IHandleCommand<UpdatePipelineStageDefinition>,
        IHandleCommand<ArchivePipelineStageDefinition>,
        IApplyEvent<PipelineStageDefinitionCreated>,
        IApplyEvent<PipelineStageDefinitionUpdated>,
        IApplyEvent<PipelineStageDefinitionArchived>
    {
        public string Name { get; set; } = "";
        public int SequenceOrder { get; set; }
        public bool IsActive { get; set; } = true;

        /// <summary>
        /// Nothing in this class reads or checks this value; it is carried from the command through
        /// the event and stored as given.
        /// </summary>
        public string EgressClassification { get; set; }

        /// <summary>
        /// Default timeout in hours before a step is flagged StepTimedOut. Null = no timeout.
        /// Used to initialise SequenceStepDefinitionParts.TimeoutHours on each step of a
        /// sequence built from this stage, unless the step overrides it.
        /// </summary>
        public int? TimeoutHours { get; set; }

        /// <summary>
        /// ChannelType that advances the pipeline to the NEXT stage (e.g. InboundTraction).
        /// Null = stage does not auto-advance on a specific channel.
        /// </summary>
        public StageDefParts.ChannelType? AdvancesOn { get; set; }

        /// <summary>
        /// If a sequence for this company has been in this stage for this many days without
        /// advancing, emit PipelineStageStuck. Null = no stall detection.
        /// </summary>
        public int? MaxDaysInStage { get; set; }

        public PipelineStageDefinition() { }

        // ── Command Handlers ──────────────────────────────────────

        public IEnumerable<DomainEvent> Handle(CreatePipelineStageDefinition c)
        {
            // Creation does no validation: a null name, a duplicate SequenceOrder or a negative
            // timeout passes straight into the event.
            yield return new PipelineStageDefinitionCreated
            {
                ID = System.Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created = System.DateTime.UtcNow,
                CreatedBy = c.CreatedBy,
                Name = c.Name,
                SequenceOrder = c.SequenceOrder,
                TimeoutHours = c.TimeoutHours,
                AdvancesOn = c.AdvancesOn,
                MaxDaysInStage = c.MaxDaysInStage,
                EgressClassification = c.EgressClassification
            };
        }

        /// <summary>
        /// Update replaces every field wholesale, so a command that leaves a field null clears it
        /// rather than keeping the old value.
        /// </summary>
        public IEnumerable<DomainEvent> Handle(UpdatePipelineStageDefinition c)
        {
            yield return new PipelineStageDefinitionUpdated
            {
                ID = System.Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created = System.DateTime.UtcNow,
                CreatedBy = c.CreatedBy,
                Name = c.Name,
                SequenceOrder = c.SequenceOrder,
                TimeoutHours = c.TimeoutHours,
                AdvancesOn = c.AdvancesOn,
                MaxDaysInStage = c.MaxDaysInStage,
                EgressClassification = c.EgressClassification
            };
        }

        /// <summary>
        /// Archiving is not guarded: archiving an archived stage emits a second event, and replay
        /// just sets IsActive false again.
        /// </summary>
        public IEnumerable<DomainEvent> Handle(ArchivePipelineStageDefinition c)
        {
            yield return new PipelineStageDefinitionArchived
            {
                ID = System.Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created = System.DateTime.UtcNow,
                CreatedBy = c.CreatedBy,
                Reason = c.Reason
            };
        }

        // ── Event Appliers ────────────────────────────────────────

        public void Apply(PipelineStageDefinitionCreated e)
        {
            Name = e.Name;
            SequenceOrder = e.SequenceOrder;
            TimeoutHours = e.TimeoutHours;
            AdvancesOn = e.AdvancesOn;
            MaxDaysInStage = e.MaxDaysInStage;
            EgressClassification = e.EgressClassification;
        }

        /// <summary>
        /// Unlike the Opportunity details applier, this copies nulls as given, so a null name or
        /// timeout overwrites the stored one.
        /// </summary>
        public void Apply(PipelineStageDefinitionUpdated e)
        {
            Name = e.Name;
            SequenceOrder = e.SequenceOrder;
            TimeoutHours = e.TimeoutHours;
            AdvancesOn = e.AdvancesOn;
            MaxDaysInStage = e.MaxDaysInStage;
            EgressClassification = e.EgressClassification;
        }

        /// <summary>
        /// Only IsActive changes; the name, order and timeouts survive archiving, and no event here
        /// turns IsActive back on.
        /// </summary>
        public void Apply(PipelineStageDefinitionArchived e)
        {
            IsActive = false;
        }
    }
}
