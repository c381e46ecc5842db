/*
 * Stores a serializable key, value and description as public strings, and its constructors fill
 * any omitted field with an empty string.
 */
using System;
namespace Torlaro {

    [Serializable]
    public class CBKeyValueDescription {

        public string Key;
        public string Value;
        public string Description;

        /// <summary>
        /// All three fields start out empty rather than null.
        /// </summary>
        public CBKeyValueDescription()
            : this(string.Empty, string.Empty, string.Empty) { }

        public CBKeyValueDescription(string key)
            : this(key, string.Empty, string.Empty) { }

        public CBKeyValueDescription(string key, string value) {
            this.Key = key;
            this.Value = value;
            this.Description = string.Empty;
        }

        public CBKeyValueDescription(string key, string value, string description) {
            this.Key = key;
            this.Value = value;
            this.Description = description;
        }

        /// <summary>
        /// Only Value is returned, so Key and Description never appear in the string form.
        /// </summary>
        public override string ToString() {
            return this.Value;
        }
    };
};
