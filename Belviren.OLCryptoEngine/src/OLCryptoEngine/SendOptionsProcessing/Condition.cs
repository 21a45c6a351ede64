using System;

namespace Belviren.OLCryptoEngine.SendOptionsProcessing
{
    /// <summary>
    /// One condition of a sending rule: a field of the mail compared with a text.
    /// </summary>
    public class Condition
    {
        public enum ConditionField { To, From, Subject }

        public enum ConditionLike { Equals, Contains, StartsWith, EndsWith }

        public Condition(ConditionField field, ConditionLike like, string value)
        {
            Field = field;
            Like = like;
            Value = value ?? string.Empty;
        }

        public ConditionField Field { get; set; }

        public ConditionLike Like { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// Compares the text with the condition's value, ignoring case.
        /// </summary>
        public bool Matches(string text)
        {
            text = text ?? string.Empty;
            switch (Like)
            {
                case ConditionLike.Equals: return string.Equals(text, Value, StringComparison.OrdinalIgnoreCase);
                case ConditionLike.Contains: return text.IndexOf(Value, StringComparison.OrdinalIgnoreCase) >= 0;
                case ConditionLike.StartsWith: return text.StartsWith(Value, StringComparison.OrdinalIgnoreCase);
                case ConditionLike.EndsWith: return text.EndsWith(Value, StringComparison.OrdinalIgnoreCase);
                default: return false;
            }
        }
    }
}
