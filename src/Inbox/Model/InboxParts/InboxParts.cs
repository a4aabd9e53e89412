using System.ComponentModel;

#pragma warning disable CS1591
namespace TELTATRO.CRM.Core.Domain.Inbox.Model.InboxParts
{
    /// <summary>
    /// Processing status of an inbox item as it flows through the intake pipeline.
    /// </summary>
    [Description("Processing status of an inbox item")]
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [CamelCaseText]
    public enum InboxItemStatus
    {
        // Intake status
        New,
        /// <summary>
        /// The order of members fixes their numeric values. Names are serialised as strings, but
        /// inserting a new member still shifts the numbers of those after it.
        /// </summary>
        Validating,

        // Resolution status (Resolve phase)
        EntitiesResolving,
        EntitiesResolved,
        EntitiesConfirmed,

        // Action proposal status (Decide phase)
        ActionsProposed,

        // Intent confirmation status (Confirm phase)
        IntentsConfirmed,

        // Execution status (Execute phase)
        Executing,

        // Verification status (Verify phase)
        Verifying,

        // Terminal status
        Escalated,
        /// <summary>
        /// Escalated, Completed and Rejected are the terminal states.
        /// </summary>
        Completed,
        Rejected
    }

    /// <summary>
    /// Source of an inbox item.
    /// </summary>
    [Description("Source of an inbox item")]
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum InboxItemSource
    {
        /// <summary>
        /// Lower-case member names are serialised exactly as written, since this enum has no
        /// camel-case attribute.
        /// </summary>
        manual,
        freddy,
        email,
        emailSync,
        api,
        other
    }

    [Description("Type of record a note is sorted into")]
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [CamelCaseText]
    public enum SortedAsType
    {
        /// <summary>
        /// Default for an item that has not been sorted yet; it appears as the "None" stored on
        /// creation.
        /// </summary>
        None,
        Organisation,
        Contact,
        Opportunity,
        Action
    }

}
#pragma warning restore CS1591
