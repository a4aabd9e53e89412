namespace TELTATRO.CRM.Core.Domain.Journey.Model.JourneyParts;

/// <summary>
/// Four advance triggers numbered 0 to 3; an unset value reads as ReplyReceived.
/// </summary>
public enum SequenceAdvanceTrigger
{
    ReplyReceived,
    ManualComplete,
    MeetingHeld,
    ProposalSent,
}
