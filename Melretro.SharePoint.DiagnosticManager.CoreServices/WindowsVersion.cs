using System;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices
{
    /// <summary>The operating system the service runs on, as reported by the runtime.</summary>
    public static class WindowsVersion
    {
        public static Version Version { get { return Environment.OSVersion.Version; } }

        public static string ServicePack { get { return Environment.OSVersion.ServicePack; } }

        /// <summary>The product name for Windows versions, the platform name elsewhere.</summary>
        public static string Name
        {
            get
            {
                if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                    return Environment.OSVersion.Platform.ToString();
                switch (Version.Major * 10 + Version.Minor)
                {
                    case 60: return "Windows Server 2008";
                    case 61: return "Windows Server 2008 R2";
                    case 62: return "Windows Server 2012";
                    case 63: return "Windows Server 2012 R2";
                    default: return "Windows";
                }
            }
        }

        /// <summary>The registry's EditionID; empty where there is none.</summary>
        public static string Edition
        {
            get
            {
                return Environment.OSVersion.Platform == PlatformID.Win32NT
                    ? (Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "EditionID", "") as string ?? "")
                    : "";
            }
        }
    }
}
