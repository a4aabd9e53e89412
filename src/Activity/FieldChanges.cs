namespace TELTATRO.CRM.Core.Domain.Activity
{
    /// <summary>
    /// Helper for command handlers. Compares incoming proposed
    /// values to the current record's values and builds the FieldChange
    /// list for AgentFieldAudit.Record. Only fields whose value differs
    /// (and whose proposed value is non-null) are included, so the audit
    /// log stays a clean signal of actual changes.
    /// </summary>
    public static class FieldChanges
    {
        /// <summary>
        /// Tuples of (fieldName, proposedValue). Null proposed values are
        /// skipped — they represent “field not being changed by this
        /// command”. The current record is read via reflection so this
        /// helper works for CompanyRecord, OpportunityRecord, or any
        /// record with matching property casing.
        /// </summary>
        public static List<FieldChange> Between(
            object currentRecord,
            params (string fieldName, object? proposed)[] proposedValues)
        {
            var changes = new List<FieldChange>();
            foreach (var (fieldName, proposed) in proposedValues)
            {
                // Null means unchanged. An empty string is a real value and is recorded when it
                // differs.
                if (proposed == null) continue;
                // Lookup uses the exact, case-sensitive public property name. A null record or an
                // unknown name gives a null current value, so any non-null proposal counts as a
                // change.
                var property = currentRecord?.GetType().GetProperty(fieldName);
                var current = property?.GetValue(currentRecord)?.ToString();
                var proposedStr = proposed.ToString();
                // Values are compared as text. Decimal 1.50 against 1.5 counts as a change because
                // their strings differ.
                if (!string.Equals(current, proposedStr, StringComparison.Ordinal))
                {
                    changes.Add(new FieldChange(fieldName, current, proposedStr));
                }
            }
            return changes;
        }
    }
}
