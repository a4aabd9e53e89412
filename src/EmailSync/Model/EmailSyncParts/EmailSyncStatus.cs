/*
 * Six email sync states numbered 0 to 5 by position; an unset value reads as New.
 */
namespace TELTATRO.CRM.Core.Domain.EmailSync.Model.EmailSyncParts;

public enum EmailSyncStatus
{
    New,
    Processing,
    Sorted,
    Skipped,
    Error,
    Deleted,
}
