/*
 * Defines the events recorded when an opportunity changes, one per command type, with extra facts
 * the commands lack, such as the initial stage on creation and the prior stage on stage changes
 * and disqualification. Newtonsoft.Json attributes set the serialized key for the agent notes.
 */
using System;
using TELTATRO.CQRS.Core.Base;
using OpportunityParts = TELTATRO.CRM.Core.Domain.Opportunity.Model.OpportunityParts;
using AccountParts = TELTATRO.CRM.Core.Domain.Account.Model.AccountParts;
using Newtonsoft.Json;

namespace TELTATRO.CRM.Core.Domain.Opportunity.Events
{
    public class OpportunityCreated : DomainEvent
    {
        public Guid CompanyAggregateID { get; set; }
        public string Name { get; set; } = "";
        public string Description { get; set; }
        public string Source { get; set; }
        public string SourceDetail { get; set; }
        /// <summary>
        /// Newtonsoft.Json writes and reads this property under the key "HerbertNotes" rather than
        /// "AgentNotes". Renaming the key would leave notes already serialized under it unread.
        /// </summary>
        [JsonProperty("HerbertNotes")]
        public string AgentNotes { get; set; }
        public OpportunityParts.OpportunityStage Stage { get; set; }
    }

    public class OpportunityStageChanged : DomainEvent
    {
        /// <summary>
        /// Storing PreviousStage beside NewStage makes each event record the whole transition, so
        /// it can be read without earlier events.
        /// </summary>
        public OpportunityParts.OpportunityStage PreviousStage { get; set; }
        public OpportunityParts.OpportunityStage NewStage { get; set; }
        public string Reason { get; set; }
    }

    public class OpportunityScoresUpdated : DomainEvent
    {
        public byte? WorkstreamScore { get; set; }
        public byte? B380Score { get; set; }
        public AccountParts.Recommendation? Recommendation { get; set; }
    }

    public class OpportunityDetailsUpdated : DomainEvent
    {
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Uses the same "HerbertNotes" key as OpportunityCreated, so the notes have one serialized
        /// name across both events.
        /// </summary>
        [JsonProperty("HerbertNotes")]
        public string AgentNotes { get; set; }
        public string Source { get; set; }
        public string SourceDetail { get; set; }
    }

    public class OpportunityArchived : DomainEvent
    {
        public string Reason { get; set; }
    }

    public class OpportunityDisqualified : DomainEvent
    {
        public OpportunityParts.OpportunityStage PreviousStage { get; set; }
        /// <summary>
        /// Unlike DisqualifyOpportunity.Reason this is not nullable, so every event carries a
        /// reason value; if left unset it holds the enum's default value.
        /// </summary>
        public OpportunityParts.DisqualificationReason Reason { get; set; }
        public string Note { get; set; }
    }

    public class OpportunityRequalified : DomainEvent
    {
        public OpportunityParts.OpportunityStage ReturnedToStage { get; set; }
    }
}
