/*
 * Holds disk figures for one storage location. It keeps the location's path and root, the raw byte
 * counters passed to UpdateCounters, and the gigabyte values that UpdateDisplayValues derives from
 * them. The three constructors cover a located path, an empty instance, and a failed browse with
 * its error text. UpdateCounters must run before UpdateDisplayValues, because the display values
 * are computed from the stored counters.
 */
using System;
using qualelia.CaptureCAM.Utility;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
    public class StorageCounterData
    {
        public string Location { get; set; }
        public string Root { get; private set; }
        public bool LocationIsValid { get; private set; }

        public ulong FreeBytesAvailable { get; private set; }
        public ulong TotalBytesAvailable { get; private set; }
        public ulong TotalFreeBytes { get; private set; }

        public bool BrowseSuccess { get; set; }
        public string BrowseError { get; set; }

        public int LoadingTaskToken { get; set; }
        public ulong DirectorySize { get; set; }
        public ulong OldDirectorySize { get; set; }

        #region CameraUsage

        public double TotalUsedByOther { get; private set; }
        public double TotalGbInUseByCam { get; private set; }
        public double FreeDiskSpace { get; private set; }
        public double TotalGbOnDisk { get; private set; }

        #endregion CameraUsage

        public StorageCounterData(string location)
        {
            Location = location;
            CalcRoot();
            BrowseSuccess = true;
        }

        public StorageCounterData()
        {
            LocationIsValid = false;
            BrowseSuccess = true;
        }

        public StorageCounterData(string location, string error)
        {
            Location = location;
            BrowseError = error;
            BrowseSuccess = false;
        }

        /// <summary>
        /// An empty or relative path is logged, LocationIsValid becomes false, and Root stays
        /// unset. For example, "D:\Video\Cam1" gives Root "D:\".
        /// </summary>
        private void CalcRoot()
        {
            try
            {
                if (string.IsNullOrEmpty(Location) || !System.IO.Path.IsPathRooted(Location))
                    throw new Exception(string.Format("The location <<{0}>> is not rooted", Location ?? "NULL"));
                Root = System.IO.Path.GetPathRoot(Location);
                LocationIsValid = true;
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "StorageConfig.StorageCounters CalcRoot");
                LocationIsValid = false;
            }
        }

        public void UpdateCounters(ulong avFreeBytes, ulong nrOfTotalBytes, ulong nrOfFreeBytes)
        {
            this.FreeBytesAvailable = avFreeBytes;
            this.TotalBytesAvailable = nrOfTotalBytes;
            this.TotalFreeBytes = nrOfFreeBytes;
        }

        public void UpdateDisplayValues(double volumeusage, StorageDataUnit unit, bool bMoveOldDirectory)
        {
            // Sizes are converted with 1024^3. Example: 500 GiB total, 100 GiB free and a 20 GiB
            // directory give totalfree 120 and TotalUsedByOther 380. A 10 percent camera share is
            // 50, so FreeDiskSpace is 70.
            TotalGbOnDisk = TotalBytesAvailable / Math.Pow(1024, 3);
            ulong directorySize = DirectorySize;
            // When the current directory size is 0 and bMoveOldDirectory is set, the old
            // directory's size is added to the free bytes instead.
            if (DirectorySize == 0 && bMoveOldDirectory)
                directorySize = OldDirectorySize;
            if (directorySize < 0)
                directorySize = 0;

            double totalfree = (FreeBytesAvailable + directorySize) / (Math.Pow(1024, 3));
            TotalUsedByOther =  TotalGbOnDisk - totalfree;

            TotalGbInUseByCam = GetCurrentCameraUsage(volumeusage, unit) / (Math.Pow(1024, 3));
            FreeDiskSpace = totalfree - TotalGbInUseByCam;
        }

        /// <summary>
        /// MB and GB treat volumeusage as an absolute amount, so 200 MB gives 209,715,200 bytes.
        /// Any other unit reads it as a percentage of TotalBytesAvailable.
        /// </summary>
        public double GetCurrentCameraUsage(double volumeusage, StorageDataUnit unit)
        {
            double TotalSizeDisk = TotalBytesAvailable;
            switch(unit)
            {
                case StorageDataUnit.MB:
                    return (double)volumeusage * Math.Pow(1024, 2);
                case StorageDataUnit.GB:
                    return (double)volumeusage * Math.Pow(1024, 3);
                default:
                    return (TotalSizeDisk * ((double)volumeusage / 100.0));
            }
        }
    }
}
