/*
 * Three priorities with High as 0, so ascending numeric order runs from highest to lowest.
 */
namespace TELTATRO.CRM.Core.Domain.ActionQueue.Model.ActionQueueParts;

public enum ActionPriority
{
    High,
    Medium,
    Low,
}
