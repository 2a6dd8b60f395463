/*
 * Carries named result values from a command back to its caller in a string-keyed dictionary.
 * Missing keys read as null, or as false for GetBoolValue, instead of throwing.
 */
using System;
using System.Collections.Generic;

namespace DorroTo
{
    class ReturnInfo
    {
        protected Dictionary<string, object> returnValues = new Dictionary<string, object>();

        public object GetValue(string key)
        {
            if (returnValues.ContainsKey(key))
            {
                return returnValues[key];
            }
            return null;
        }

        public void SetValue(string key, object val)
        {
            // Removing an existing key first makes SetValue an overwrite, since Dictionary.Add
            // throws on a duplicate key.
            if (returnValues.ContainsKey(key))
            {
                returnValues.Remove(key);
            }
            returnValues.Add(key, val);
        }

        public string GetStringValue(string key)
        {
            if (returnValues.ContainsKey(key))
                return System.Convert.ToString(returnValues[key]);
            return null;
        }

        public bool GetBoolValue(string key)
        {
            // Convert.ToBoolean accepts a bool or the strings "True"/"false" in any case, while a
            // string such as "yes" throws FormatException.
            if (returnValues.ContainsKey(key))
                return System.Convert.ToBoolean(returnValues[key]);
            return false;
        }
    }
}
