/*
 * Starts a journey from a template. TotalSteps is taken as given rather than counted from Steps,
 * and StartingStep defaults to 1 and becomes the first step entered.
 */
using TELTATRO.CQRS.Core.Base;
using TELTATRO.CRM.Core.Domain.Journey.Model.JourneyParts;

namespace TELTATRO.CRM.Core.Domain.Journey.Commands;

public class AssignSequence : DomainCommand
{
    public Guid OpportunityAggregateID { get; set; }
    public int SequenceTemplateID { get; set; }
    public string TemplateName { get; set; } = "";
    public Guid? ContactID { get; set; }
    public int TotalSteps { get; set; }
    public int StartingStep { get; set; } = 1;
    public string? CustomNotes { get; set; }
    public List<SequenceStep> Steps { get; set; } = new();
}
