/*
 * Attaches one alias name string to a property, field or parameter, and AllowMultiple = false
 * limits each target to a single alias.
 */
using System;

namespace fastJSON
{
    [AttributeUsage(AttributeTargets.Property | 
                    AttributeTargets.Field | 
                    AttributeTargets.Parameter,
                    AllowMultiple = false)]
    public sealed class JsonAliasAttribute : Attribute
    {
        /// <summary>
        /// Set by the constructor and settable again afterwards.
        /// </summary>
        public string AliasName { get; set; }
        public JsonAliasAttribute(string propertyName) {
            AliasName = propertyName;
        }
    }
}
