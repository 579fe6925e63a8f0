/*
 * Collects facts about the host for the diagnostics service. Current builds a fresh snapshot on
 * every read: machine name, process identity, time zone, UTC time, runtime bitness and physical
 * memory. GetSystemInfo reports the maker, model and processor separately. Both choose their
 * source by platform, using Windows APIs or WMI there and the kernel's /proc and /sys files
 * elsewhere. GetSizeString formats byte counts such as the memory totals for display.
 */
using System;
using System.IO;
using System.Linq;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices
{
    /// <summary>
    /// A snapshot of the machine, process and runtime the service runs on, taken when Current is read.
    /// </summary>
    public class SystemMetrics
    {
        /// <summary>
        /// The setters are internal, so only code in this assembly fills these values; Current sets
        /// all three.
        /// </summary>
        public class ProcessInfo
        {
            public string UserDomainName { get; internal set; }
            public string UserName { get; internal set; }
            public int Id { get; internal set; }
        }

        public class ClrInfo
        {
            /// <summary>
            /// IntPtr.Size reflects the running process, so a 32-bit process on a 64-bit system
            /// reports Is32Bit. Both flags are read live, not when the snapshot was taken.
            /// </summary>
            public bool Is32Bit { get { return IntPtr.Size == 4; } }
            public bool Is64Bit { get { return IntPtr.Size == 8; } }
            public Version Version { get { return Environment.Version; } }
        }

        public class OperatingSystemInfo
        {
            public string Architecture { get; internal set; }
            public long MemPhysicalAvailable { get; internal set; }
            public long MemPhysicalTotal { get; internal set; }
        }

        public class SystemInfo
        {
            public string Manufacturer { get; internal set; }
            public string Model { get; internal set; }
            public string CPU { get; internal set; }
        }

        public string MachineName { get; private set; }
        public ProcessInfo Process { get; private set; }
        public TimeZone ApplicationTimeZone { get; private set; }
        /// <summary>UTC time of the snapshot.</summary>
        public DateTime TimeStamp { get; private set; }
        public ClrInfo CLR { get; private set; }
        public OperatingSystemInfo OperatingSystem { get; private set; }

        /// <summary>
        /// Every read queries the system again and returns a new object, so cache the result when
        /// several members must agree.
        /// </summary>
        public static SystemMetrics Current
        {
            get
            {
                long total, available;
                // Memory is read up front because out arguments can't be assigned inside the
                // object initializer below.
                ReadMemory(out total, out available);
                return new SystemMetrics
                {
                    MachineName = Environment.MachineName,
                    Process = new ProcessInfo { UserDomainName = Environment.UserDomainName, UserName = Environment.UserName, Id = System.Diagnostics.Process.GetCurrentProcess().Id },
                    ApplicationTimeZone = TimeZone.CurrentTimeZone,
                    TimeStamp = DateTime.UtcNow,
                    CLR = new ClrInfo(),
                    OperatingSystem = new OperatingSystemInfo
                    {
                        Architecture = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE") ?? (Environment.Is64BitOperatingSystem ? "AMD64" : "x86"),
                        MemPhysicalTotal = total,
                        MemPhysicalAvailable = available
                    }
                };
            }
        }

        /// <summary>Physical memory in bytes: /proc/meminfo where the system has it, else the Visual Basic computer info.</summary>
        private static void ReadMemory(out long total, out long available)
        {
            if (File.Exists("/proc/meminfo"))
            {
                // A line such as "MemTotal:  16384 kB" splits on colons and spaces into name,
                // number and unit. The number is in kibibytes, so 16384 becomes 16777216 bytes.
                // Lines with fewer than two parts are skipped.
                var values = File.ReadAllLines("/proc/meminfo").Select(l => l.Split(new[] { ':', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    .Where(p => p.Length >= 2).ToDictionary(p => p[0], p => long.Parse(p[1]) * 1024);
                total = values["MemTotal"];
                // MemAvailable is used when the kernel lists it; otherwise MemFree stands in.
                available = values.ContainsKey("MemAvailable") ? values["MemAvailable"] : values["MemFree"];
                return;
            }
            var info = new Microsoft.VisualBasic.Devices.ComputerInfo();
            // ComputerInfo reports unsigned values, which are cast to long for the shared out
            // parameters.
            total = (long)info.TotalPhysicalMemory;
            available = (long)info.AvailablePhysicalMemory;
        }

        /// <summary>The machine's maker, model and processor: WMI on Windows, the kernel's DMI and cpuinfo files elsewhere.</summary>
        public static SystemInfo GetSystemInfo()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                var info = new SystemInfo();
                // If WMI returns several rows, each one overwrites the last, so the final row's
                // values are kept; on a machine with several processors, CPU holds the last one's
                // name.
                using (var searcher = new System.Management.ManagementObjectSearcher("SELECT Manufacturer, Model FROM Win32_ComputerSystem"))
                    foreach (var o in searcher.Get()) { info.Manufacturer = (string)o["Manufacturer"]; info.Model = (string)o["Model"]; }
                using (var searcher = new System.Management.ManagementObjectSearcher("SELECT Name FROM Win32_Processor"))
                    foreach (var o in searcher.Get()) info.CPU = (string)o["Name"];
                return info;
            }
            // A missing file gives "Unknown"; a present one gives its trimmed text.
            Func<string, string> read = path => File.Exists(path) ? File.ReadAllText(path).Trim() : "Unknown";
            // Only the first "model name" line is used, and the text after its colon is taken as
            // the processor name. A null here becomes "Unknown" below.
            string cpu = File.Exists("/proc/cpuinfo")
                ? File.ReadAllLines("/proc/cpuinfo").Where(l => l.StartsWith("model name")).Select(l => l.Substring(l.IndexOf(':') + 1).Trim()).FirstOrDefault()
                : null;
            return new SystemInfo { Manufacturer = read("/sys/class/dmi/id/sys_vendor"), Model = read("/sys/class/dmi/id/product_name"), CPU = cpu ?? "Unknown" };
        }

        /// <summary>A byte count in the largest unit that keeps it at or above 1, e.g. 1536 gives "1.5 KB".</summary>
        public static string GetSizeString(long bytes)
        {
            string[] units = { "bytes", "KB", "MB", "GB", "TB", "PB" };
            double size = bytes;
            int unit = 0;
            // Divides by 1024 until the value drops below 1024 or the unit reaches PB: 1600000
            // bytes gives 1562.5 KB, then about 1.53 MB.
            while (size >= 1024 && unit < units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            // Whole bytes print without decimals, as in "1023 bytes". Larger units keep at most
            // one decimal, so the example above prints "1.5 MB".
            return unit == 0 ? string.Format("{0} bytes", bytes) : string.Format("{0:0.#} {1}", size, units[unit]);
        }
    }
}
