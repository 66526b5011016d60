using System.Reflection;
using System.Security;
using System.Security.Cryptography;

namespace caltevia.Common.AddInExpress.Services
{
    /// <summary>
    /// Acts on process-wide static state of CryptoConfig, so the change affects all code in the
    /// AppDomain.
    /// </summary>
    public static class FrameworkFipsPolicyCheckOverride
    {
        public static bool Disable()
        {
            // Nothing is changed when FIPS-only mode is not already on. The return value tells
            // whether the fields were touched.
            var fipsModeEnabled = CryptoConfig.AllowOnlyFipsAlgorithms;

            if (fipsModeEnabled)
            {
                var cryptoConfigType = typeof(CryptoConfig);

                // The framework caches the policy in these private fields: the cached value is set
                // off and marked as read, so AllowOnlyFipsAlgorithms answers false from now on.
                // If a field is missing, the null-conditional skips it silently.
                FieldInfo fipsAlgorithmPolicyField = cryptoConfigType.GetField("s_fipsAlgorithmPolicy", BindingFlags.NonPublic | BindingFlags.Static);
                fipsAlgorithmPolicyField?.SetValue(null, false);

                FieldInfo haveFipsAlgorithmPolicyField = cryptoConfigType.GetField("s_haveFipsAlgorithmPolicy", BindingFlags.NonPublic | BindingFlags.Static);
                haveFipsAlgorithmPolicyField?.SetValue(null, true);

                return true;
            }

            return false;
        }
    }
}
