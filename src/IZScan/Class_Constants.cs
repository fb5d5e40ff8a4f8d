/*
 * Holds the key names read from and written to the GENERAL section, along with the default each
 * setting gets when the file lacks it. Names and defaults are instance fields, which Config reads
 * through its single instance.
 */
namespace IZScan
{
    class Constants
    {
        public string GENERAL = "GENERAL";
        public string COM = "COM";
        public string SCANSPEED = "ScanSpeed";
        public string RETURNPEED = "ReturnSpeed";
        public string SCANLENGTH = "ScanLength";
        public string TRACKLENGTH = "TrackLength";
        public string REPEATE = "Repeat";
        public string REPEATENUMBER = "RepeatNumber";
        public string REPEATETIMEOUT = "RepeatTimeout";
        public string PRESCAN = "Prescan";
        public string PRESCAN_LENGTH = "PrescanLength";
        public string PRESCAN_DELAY = "PrescanDelay";
        public string PRESCAN_SPEED = "PrescanSpeed";
        public string strCom = "COM1";
        public long lScanSpeed = 1000;
        public long lReturnSpeed = 1000;
        public long lScanLength = 1000;
        public long lTrackLength = 1000;
        public bool bRepeat = false;
        public int iRepeatNumber = 2;
        public int iRepeatTimeout = 20;
        public bool bPrescan = false;
        public long lPrescanLength = 0;
        public long lPrescanDelay = 1000;
        public long lPrescanSpeed = 1000;
        /// <summary>
        /// Static cap in millimetres that LoadItems applies to scan and track lengths read from the
        /// file.
        /// </summary>
        public static long MaxLengthTrack = 2000;// mm
    }
}
