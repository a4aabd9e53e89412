/*
 * Defines the command payloads that ask for changes to an opportunity: creating it under a
 * company, moving its stage, updating scores, editing details, archiving, disqualifying and
 * requalifying. Each derives from DomainCommand and only carries data; nothing here validates or
 * acts on the values.
 */
using System;
using TELTATRO.CQRS.Core.Base;
using OpportunityParts = TELTATRO.CRM.Core.Domain.Opportunity.Model.OpportunityParts;
using AccountParts = TELTATRO.CRM.Core.Domain.Account.Model.AccountParts;

namespace TELTATRO.CRM.Core.Domain.Opportunity.Commands
{
    public class CreateOpportunity : DomainCommand
    {
        public Guid CompanyAggregateID { get; set; }
        /// <summary>
        /// Name defaults to an empty string while the other strings default to null, so a command
        /// built without setting it still carries a non-null name.
        /// </summary>
        public string Name { get; set; } = "";
        public string Description { get; set; }
        public string Source { get; set; }
        public string SourceDetail { get; set; }
        public string AgentNotes { get; set; }
    }

    public class UpdateOpportunityStage : DomainCommand
    {
        public OpportunityParts.OpportunityStage NewStage { get; set; }
        public string Reason { get; set; }
    }

    public class UpdateOpportunityScores : DomainCommand
    {
        /// <summary>
        /// Both scores and the recommendation are nullable, so a command can leave any of them
        /// without a value.
        /// </summary>
        public byte? WorkstreamScore { get; set; }
        public byte? B380Score { get; set; }
        public AccountParts.Recommendation? Recommendation { get; set; }
    }

    public class UpdateOpportunityDetails : DomainCommand
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string AgentNotes { get; set; }
        public string Source { get; set; }
        public string SourceDetail { get; set; }
    }

    public class ArchiveOpportunity : DomainCommand
    {
        public string Reason { get; set; }
    }

    public class DisqualifyOpportunity : DomainCommand
    {
        /// <summary>
        /// The reason is nullable here, so a command can arrive without one, even though the
        /// matching event field cannot hold null.
        /// </summary>
        public OpportunityParts.DisqualificationReason? Reason { get; set; }
        public string Note { get; set; }
    }

    public class RequalifyOpportunity : DomainCommand
    {
        public OpportunityParts.OpportunityStage ReturnToStage { get; set; }
    }
}
