using System;
using Brabefen.Cloud.Core.Server.Models;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    /// <summary>
    /// This is a simple pass-thru to allow hooking the file transfer state via an event, and to support cancellable transfers.
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    public class FileDataTransferEventArgs : EventArgs
    {
        public Boolean Cancel { get; set; }
        public Int64 CurrentBytes { get; set; }
        public Int64 TotalBytes { get; set; }
        public Int32 PercentageProgress { get; set; }
        public Int64 TransferRateTotal { get; set; }
        public Int64 TransferRateCurrent { get; set; }
        public TimeSpan OpenTransferTime { get; set; }
        public CloudFile FileSystemEntry { get; set; }

        /// <summary>
        /// This value is null by default. If a context value was provided to the call that downloaded this file,
        /// this value will hold that data.
        /// </summary>
        /// <value>
        /// The custom context.
        /// </value>
        public Object CustomContext { get; set; }

        public FileDataTransferEventArgs()
        {
            Cancel = false;
        }

        /// <summary>
        /// Copies every field except Cancel, which is forced back to false so a cancel request
        /// never carries over into the copy.
        /// </summary>
        public object Clone()
        {
            return new FileDataTransferEventArgs()
            {
                CurrentBytes = this.CurrentBytes,
                CustomContext = CustomContext,
                FileSystemEntry = FileSystemEntry,
                OpenTransferTime = OpenTransferTime,
                PercentageProgress = PercentageProgress,
                TotalBytes = TotalBytes,
                TransferRateCurrent = TransferRateCurrent,
                TransferRateTotal = TransferRateTotal,
                Cancel = false
            };
        }
    }
}
