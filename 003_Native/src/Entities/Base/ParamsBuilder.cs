/*
 * Fluent builder for a dictionary of string-keyed parameters.
 */
using System.Collections.Generic;


namespace Native.Entities.Base
{
    public class ParamsBuilder
    {
        private readonly Dictionary<string, object> param = new Dictionary<string, object>();

        public static ParamsBuilder newBuilder()
        {
            return new ParamsBuilder();
        }

        public ParamsBuilder addParam(string key, object value)
        {
            // Dictionary.Add throws ArgumentException on a repeated key instead of overwriting the
            // old value.
            param.Add(key, value);
            return this;
        }

        public Dictionary<string, object> build()
        {
            // Returns the builder's own dictionary, so later addParam calls change it too.
            return param;
        }
    }
}
