using System;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.Web.Hosting;

namespace Ixtedex.SalaryPrj.Security.Providers
{
    /// <summary>
    /// Parameter and configuration checks shared by the membership and role providers.
    /// </summary>
    internal static class SecUtility
    {
        /// <summary>
        /// The web application's virtual path, or "/" outside a web host.
        /// </summary>
        internal static string GetDefaultAppName()
        {
            string appName = HostingEnvironment.ApplicationVirtualPath;
            return string.IsNullOrEmpty(appName) ? "/" : appName;
        }

        /// <summary>
        /// Trims the value and answers whether it passes the checks; a null value passes unless
        /// checkForNull is set.
        /// </summary>
        internal static bool ValidateParameter(ref string param, bool checkForNull, bool checkIfEmpty, bool checkForCommas, int maxSize)
        {
            return Check(ref param, checkForNull, checkIfEmpty, checkForCommas, maxSize) == null;
        }

        /// <summary>
        /// Trims the value and throws ArgumentNullException or ArgumentException when it fails
        /// the checks.
        /// </summary>
        internal static void CheckParameter(ref string param, bool checkForNull, bool checkIfEmpty, bool checkForCommas, int maxSize, string paramName)
        {
            string problem = Check(ref param, checkForNull, checkIfEmpty, checkForCommas, maxSize);
            if (problem == null)
                return;
            if (param == null)
                throw new ArgumentNullException(paramName);
            throw new ArgumentException("The parameter '" + paramName + "' " + problem + ".", paramName);
        }

        /// <summary>
        /// Checks the array, which may be neither null nor empty, and each of its elements.
        /// </summary>
        internal static void CheckArrayParameter(ref string[] param, bool checkForNull, bool checkIfEmpty, bool checkForCommas, int maxSize, string paramName)
        {
            if (param == null)
                throw new ArgumentNullException(paramName);
            if (param.Length < 1)
                throw new ArgumentException("The array parameter '" + paramName + "' must not be empty.", paramName);

            for (int i = 0; i < param.Length; i++)
                CheckParameter(ref param[i], checkForNull, checkIfEmpty, checkForCommas, maxSize, paramName + "[" + i + "]");
        }

        internal static bool GetBooleanValue(NameValueCollection config, string valueName, bool defaultValue)
        {
            string value = config[valueName];
            if (value == null)
                return defaultValue;

            bool result;
            if (!bool.TryParse(value, out result))
                throw new ProviderException("The value of '" + valueName + "' must be true or false.");
            return result;
        }

        /// <summary>
        /// Reads a whole number that must be positive (or zero when zeroAllowed) and, when
        /// maxValueAllowed is above zero, at most that.
        /// </summary>
        internal static int GetIntValue(NameValueCollection config, string valueName, int defaultValue, bool zeroAllowed, int maxValueAllowed)
        {
            string value = config[valueName];
            if (value == null)
                return defaultValue;

            int result;
            if (!int.TryParse(value, out result) || result < 0 || (result == 0 && !zeroAllowed))
                throw new ProviderException("The value of '" + valueName + "' must be a " +
                    (zeroAllowed ? "non-negative" : "positive") + " integer.");
            if (maxValueAllowed > 0 && result > maxValueAllowed)
                throw new ProviderException("The value of '" + valueName + "' can not exceed " + maxValueAllowed + ".");
            return result;
        }

        /// <summary>
        /// Trims param and names what is wrong with it, or gives null when it passes.
        /// </summary>
        private static string Check(ref string param, bool checkForNull, bool checkIfEmpty, bool checkForCommas, int maxSize)
        {
            if (param == null)
                return checkForNull ? "must not be null" : null;

            param = param.Trim();
            if (checkIfEmpty && param.Length < 1)
                return "must not be empty";
            if (maxSize > 0 && param.Length > maxSize)
                return "is longer than " + maxSize + " characters";
            if (checkForCommas && param.Contains(","))
                return "must not contain commas";
            return null;
        }
    }
}
