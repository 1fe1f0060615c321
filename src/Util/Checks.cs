/*
 * Argument guards that throw ArgumentNullException with the parameter's name and otherwise return
 * the value, so a check can sit inside an assignment.
 */
using System;

namespace Platform.Sdk.Util
{
    public static class Checks
    {
        public static string CheckNotEmpty(string value, string parameterName)
        {
            // An empty string is rejected with the same exception as null.
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException(parameterName);
            }

            return value;
        }

        public static T CheckNotNull<T>(T value, string parameterName) where T : class
        {
            if (value == null)
            {
                throw new ArgumentNullException(parameterName);
            }

            return value;
        }
    }
}
