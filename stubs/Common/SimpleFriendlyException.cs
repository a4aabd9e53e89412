/*
 * Stand-in for the friendly exception of the maker's TELTATRO.Common library, which cannot be had.
 * The message is the friendly message; the suggested action and the detail are kept beside it.
 * Callers pass null for the last two arguments.
 */
namespace TELTATRO.Common.ErrorHandling.Exceptions;

public class SimpleFriendlyException(string friendlyMessage, string suggestedAction, string detail,
    string? errorCode, Exception? innerException) : Exception(friendlyMessage, innerException)
{
    public string SuggestedAction { get; } = suggestedAction;
    public string Detail { get; } = detail;
    public string? ErrorCode { get; } = errorCode;
}
