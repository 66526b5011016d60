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

                // Fields are looked up by name. If a field is missing, the null-conditional skips
                // it silently and the method still returns true.
                FieldInfo fi = cryptoConfigType.GetField("s_fipsAesAlgorithm", BindingFlags.NonPublic | BindingFlags.Static);
                fi?.SetValue(null, false);

                FieldInfo fi2 = cryptoConfigType.GetField("WhitelistKeyTransformMethod", BindingFlags.NonPublic | BindingFlags.Static);
                fi2?.SetValue(null, true);

                return true;
            }

            return false;
        }
    }
}
