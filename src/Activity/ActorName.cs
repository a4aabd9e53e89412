using System.Security.Claims;

namespace TELTATRO.CRM.Core.Domain.Activity
{
    /// <summary>
    /// Resolves the audit-trail actor name for CRUD commands. When the
    /// authenticated caller is an agent (its "ApiCaller" claim starts with
    /// "agents:"), the caller-supplied name is ignored and the authenticated
    /// name is used — overriding any spoof. Session users keep the caller value.
    /// </summary>
    public static class ActorName
    {
        /// <summary>
        /// Shared by For and IsAgent. IsAgent needs a non-null actor, or it throws.
        /// </summary>
        public const string AgentPrefix = "agents:";

        /// <summary>
        /// Returns the claim-asserted actor when the caller is an agent, otherwise
        /// the supplied fallback.
        /// </summary>
        public static string For(ClaimsPrincipal user, string fallback)
        {
            // A null user or a missing "ApiCaller" claim yields the fallback.
            var subject = user?.FindFirst("ApiCaller")?.Value;
            // Returns the whole claim value with its prefix, for example "agents:x", so IsAgent
            // holds on the result. The match is ordinal, so "Agents:" does not count.
            return subject != null && subject.StartsWith(AgentPrefix, System.StringComparison.Ordinal)
                ? subject
                : fallback;
        }

        /// <summary>True when the actor string identifies an agent. Used by audit
        /// log paths to skip the log when the actor is a session user (the
        /// mutation already has its own activity feed entry from the model layer).</summary>
        public static bool IsAgent(string actor) =>
            actor.StartsWith(AgentPrefix, System.StringComparison.Ordinal);
    }
}
