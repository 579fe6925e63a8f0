using System;

namespace Brabefen.DiagnosticManager.Libraries.Entity
{
    /// <summary>
    /// How often a failed CSOM call is tried again and how long to wait before each try.
    /// </summary>
    [Serializable]
    public class RetryAndDelayOptions
    {
        public int RetryCount { get; set; }
        public int DelayMilliseconds { get; set; }

        public RetryAndDelayOptions()
        {
            RetryCount = 3;
            DelayMilliseconds = 1000;
        }

        /// <summary>
        /// Reads a setting such as "RetryCount=5;DelayMilliseconds=2000"; a key left out keeps its
        /// default, an empty setting keeps both.
        /// </summary>
        public void LoadSettings(string settings)
        {
            if (string.IsNullOrEmpty(settings))
                return;
            foreach (var pair in settings.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split('=');
                if (parts.Length != 2)
                    throw new FormatException("Invalid retry and delay option: " + pair);
                int value = int.Parse(parts[1].Trim());
                switch (parts[0].Trim())
                {
                    case "RetryCount": RetryCount = value; break;
                    case "DelayMilliseconds": DelayMilliseconds = value; break;
                    default: throw new FormatException("Unknown retry and delay option: " + parts[0]);
                }
            }
        }
    }
}
