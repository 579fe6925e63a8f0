/*
 * Static checks that throw before a member does any work: a null reference, a null or empty
 * string, or a struct equal to its default value. Each throws an ArgumentException subtype that
 * carries the given argument name.
 */
using System;

namespace Brabefen.Cloud.Core.Server.Interfaces.Utilities
{
    /// <summary>
    /// Argument checks used at the top of public members.
    /// </summary>
    public static class Guard
    {
        public static void ArgumentNotNull(object argumentValue, string argumentName)
        {
            if (argumentValue == null)
            {
                throw new ArgumentNullException(argumentName);
            }
        }

        public static void ArgumentNotNullOrEmptyString(string argumentValue, string argumentName)
        {
            if (string.IsNullOrEmpty(argumentValue))
            {
                throw new ArgumentException("The argument must not be null or empty.", argumentName);
            }
        }

        /// <summary>
        /// The test uses Equals against default(T), so Guid.Empty, an int 0 or an enum's zero
        /// member all throw.
        /// </summary>
        public static void ArgumentNotDefaultValue<T>(T argumentValue, string argumentName) where T : struct
        {
            if (argumentValue.Equals(default(T)))
            {
                throw new ArgumentException("The argument must not have its default value.", argumentName);
            }
        }
    }
}
