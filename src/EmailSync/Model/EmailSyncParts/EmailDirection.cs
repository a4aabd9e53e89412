/*
 * Two email directions: Inbound is 0 and the default, Outbound is 1.
 */
namespace TELTATRO.CRM.Core.Domain.EmailSync.Model.EmailSyncParts;

public enum EmailDirection
{
    Inbound,
    Outbound,
}
