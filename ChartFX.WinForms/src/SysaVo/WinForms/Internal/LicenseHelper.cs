/*
 * Finds and checks licenses for component types. GetLicense returns a key saved in the license
 * context when one exists at run time; otherwise it asks the ITextMeasurer provider for a key,
 * then may reject the result based on its flags and on a call-stack check by
 * IsCallerFromSameAssembly. TryValidateLicense checks a license against XML loaded through
 * BuildResourceName, which reads from the shared resource set. Until SetResourceSet has been
 * called, every resource lookup yields null.
 */
namespace SysaVo.WinForms.Internal
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Diagnostics;
    using System.Resources;
    using System.Reflection;
    using System.Security;
    using System.Text;
    using System.Globalization;

    static class LicenseHelper
    {
        /// <summary>
        /// Shared by all callers; SetResourceSet replaces it and GetResourceObject reads it.
        /// </summary>
        static System.Resources.ResourceSet resourceSet;
        /// <summary>
        /// Chooses between "LicenseJava.xml" and "License.xml" in TryValidateLicense.
        /// </summary>
        internal static bool useJavaLicense;

        /// <summary>
        /// Returns the token as lowercase hex, two digits per byte, for example bytes 0x0A,0xFF
        /// give "0aff". An assembly without a token gives null, and an empty token gives an empty
        /// string.
        /// </summary>
        internal static string GetPublicKeyTokenString(System.Reflection.Assembly assembly)
        {
            if (assembly == null)
            {
                return null;
            }
            try
            {
                byte[] publicKeyToken = assembly.GetName().GetPublicKeyToken();
                if (publicKeyToken == null)
                {
                    return null;
                }
                StringBuilder builder = new StringBuilder(publicKeyToken.Length);
                for (int i = 0; i < publicKeyToken.Length; i++)
                {
                    builder.Append(publicKeyToken[i].ToString("x2", CultureInfo.InvariantCulture));
                }
                return builder.ToString();
            }
            catch (SecurityException)
            {
                // When reading the name is refused, the token is cut from the display name,
                // between "PublicKeyToken=" and the next comma or the end of the string.
                string fullName = assembly.FullName;
                int index = fullName.IndexOf("PublicKeyToken=");
                if (index == -1)
                {
                    return null;
                }
                index += "PublicKeyToken=".Length;
                int num3 = fullName.IndexOf(',', index);
                if (num3 == -1)
                {
                    num3 = fullName.Length;
                }
                return fullName.Substring(index, num3 - index);
            }
        }

        /// <summary>
        /// Walks the current stack to find the first constructor declared by type. It then finds
        /// the first later frame from another assembly and skips frames whose token matches either
        /// fixed string. The result is true when that frame's token equals publicKeyToken, or when
        /// its assembly is the type's own assembly.
        /// </summary>
        internal static bool IsCallerFromSameAssembly(Type type, string publicKeyToken)
        {
            StackTrace trace = new StackTrace();
            Assembly typeAssembly = null;
            int i = 0;
            for (; i < trace.FrameCount; i++)
            {
                MethodBase method = trace.GetFrame(i).GetMethod();
                if (method.DeclaringType.Equals(type) && method.IsConstructor)
                {
                    typeAssembly = method.DeclaringType.Assembly;
                    break;
                }
            }
            if (typeAssembly == null)
            {
                return false;
            }
            Assembly callerAssembly = null;
            // The search resumes just past the constructor frame, so frames inside the type's
            // assembly are passed over.
            for (i++; i < trace.FrameCount; i++)
            {
                Assembly frameAssembly = trace.GetFrame(i).GetMethod().DeclaringType.Assembly;
                if (frameAssembly != typeAssembly)
                {
                    callerAssembly = frameAssembly;
                    break;
                }
            }
            if (callerAssembly == null)
            {
                return false;
            }
            string dd = "b77a5c561934e089";
            string bb = "b03f5f7f11d50a3a";
            string cc = null;
            // Starts at the first foreign frame. If every remaining frame matches a fixed token,
            // cc and callerAssembly end up as those of the last frame.
            for (; i < trace.FrameCount; i++)
            {
                StackFrame frame = trace.GetFrame(i);
                callerAssembly = frame.GetMethod().DeclaringType.Assembly;
                cc = GetPublicKeyTokenString(callerAssembly);
                if ((cc != dd) && (cc != bb))
                {
                    break;
                }
            }
            if (publicKeyToken == cc)
            {
                return true;
            }
            return callerAssembly == typeAssembly;
        }

        /// <summary>
        /// At run time, a saved key takes priority over the provider. At design time, the provider
        /// is always asked and its key is saved back into the context. A missing license returns
        /// null, or throws when allowExceptions is set.
        /// </summary>
        public static SubscriptionLicense GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions, ITextMeasurer provider)
        {
            string savedLicenseKey = null;
            bool flag = true;
            LicenseUsageMode usageMode = LicenseUsageMode.Runtime;
            if (context != null)
            {
                usageMode = context.UsageMode;
            }
            flag = usageMode == LicenseUsageMode.Designtime;
            if (!flag)
            {
                // A saved key is read only when the process has an entry assembly.
                if ((context != null) && (System.Reflection.Assembly.GetEntryAssembly() != null))
                {
                    savedLicenseKey = context.GetSavedLicenseKey(type, null);
                }
                if (savedLicenseKey != null)
                {
                    return new SubscriptionLicense(type, savedLicenseKey, false, default(RenderFlags));
                }
            }
            RenderFlags licenseType = default(RenderFlags);
            savedLicenseKey = provider.MeasureType(type, ref licenseType);
            SubscriptionLicense license = null;
            if (savedLicenseKey != null)
            {
                license = new SubscriptionLicense(type, savedLicenseKey, true, licenseType);
                if (license.HasCallerInfo())
                {
                    license.ClearLicenseKey();
                }
                // Only a run-time license with the Twentieth flag goes through the stack check.
                // With an empty token, the check is true only when the located caller is in the
                // type's own assembly.
                if ((usageMode == LicenseUsageMode.Runtime) && ((license.GetLicenseFlags() & GraphicsOptions.Twentieth) != 0) && IsCallerFromSameAssembly(type, ""))
                {
                    license = null;
                }
            }
            if (license == null)
            {
                if (!allowExceptions)
                {
                    return null;
                }
                // The message names the mode, for example "Couldn't get Design Time license for
                // NS.Chart".
                string text = "Run Time";
                if (usageMode == LicenseUsageMode.Designtime)
                {
                    text = "Design Time";
                }
                throw new LicenseException(type, instance, "Couldn't get " + text + " license for " + type.FullName);
            }
            // Run-time licenses return here; the steps below apply only at design time.
            if (usageMode != LicenseUsageMode.Designtime)
            {
                return license;
            }
            if ((license.GetLicenseFlags() & GraphicsOptions.TwentySecond) != 0)
            {
                license.SetLicenseState(license.GetLicenseState() | RenderFlags.Sixteenth);
            }
            if (context != null)
            {
                context.SetSavedLicenseKey(type, savedLicenseKey);
                // The reminder is shown only when the context offers an IDesignerHost service.
                if (context.GetService(typeof(IDesignerHost)) != null)
                {
                    license.CheckReminder();
                }
            }
            return license;
        }

        /// <summary>
        /// Builds a license from the provider's answer without any mode, flag or caller checks,
        /// even when the key is null.
        /// </summary>
        public static SubscriptionLicense GetLicenseFromProvider(ITextMeasurer provider, Type type)
        {
            RenderFlags jj = default(RenderFlags);
            string key = provider.MeasureType(type, ref jj);
            return new SubscriptionLicense(type, key, true, jj);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static void SetResourceSet(ResourceSet set)
        {
            resourceSet = set;
        }

        public static Object GetResourceObject(string name)
        {
            if (resourceSet == null)
            {
                return null;
            }
            return resourceSet.GetObject(name);
        }

        /// <summary>
        /// Composes the resource name from the type. For type NS.Chart and key "License.xml", an
        /// attribute with prefix "P" gives "NS.P.License.xml", and no attribute gives
        /// "NS.Chart.License.xml". A null type uses the key unchanged. Exactly one attribute must
        /// be found; zero or several fall back to the full type name.
        /// </summary>
        public static string BuildResourceName(Type type, string key)
        {
            string def;
            if (type != null)
            {
                object[] customAttributes = type.GetCustomAttributes(typeof(LicenseResourceAttribute), true);
                if ((customAttributes != null) && (customAttributes.Length == 1))
                {
                    LicenseResourceAttribute attribute = (LicenseResourceAttribute)customAttributes[0];
                    def = type.Namespace + "." + attribute.GetResourcePrefix() + "." + key;
                }
                else
                {
                    def = type.FullName + "." + key;
                }
            }
            else
            {
                def = key;
            }
            return (string)GetResourceObject(def);
        }

        /// <summary>
        /// Returns whether the signature verified, and updates data with the verifier's result.
        /// </summary>
        internal static bool TryValidateLicense(Type type, string setting, string define, out bool isalternate, ref RenderFlags data)
        {
            isalternate = false;
            // Keeps the caller's value of data so the retry starts from the same input.
            RenderFlags jj = data;
            bool cd = false;
            try
            {
                string resourceName = useJavaLicense ? "LicenseJava.xml" : "License.xml";
                cd = LicenseVerifier.VerifySignature(BuildResourceName(type, resourceName), setting, define, ref data);
                // Only the Option10 result triggers a second try against the alternate license,
                // and isalternate then reports that the fallback was used.
                if (!cd && (data == RenderFlags.Option10))
                {
                    data = jj;
                    isalternate = true;
                    cd = LicenseVerifier.VerifySignature(BuildResourceName(null, "SysaVo.AlternateLicense.xml"), setting, define, ref data);
                }
            }
            catch (SecurityException exc)
            {
                // A security exception sets data to Ninth, is traced, and returns false, because
                // cd is still unset whenever either verify call throws.
                data = RenderFlags.Ninth;
                TraceManager.TraceEvent(TraceEventType.Error, exc, "A security exception occurred while trying to validate the license for {0}", new object[] { type });
            }
            return cd;
        }

        static LicenseHelper()
        {
            useJavaLicense = false;
        }
    }
}
