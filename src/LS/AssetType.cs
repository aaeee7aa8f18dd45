/*
 * Maps asset categories to integer codes held as public static fields. The fields are mutable ints
 * rather than constants, so they cannot serve as switch case labels and could be reassigned at run
 * time.
 */
namespace LS
{
    /// <summary>
    /// Provides the asset type codes
    /// </summary>
    public static class AssetType
    {
        /// <summary>
        /// Windows is the only negative code and Unknown is 0; codes are not contiguous, so values
        /// such as 7 to 9 are unassigned.
        /// </summary>
        public static int Windows = -1;
        public static int Unknown = 0;
        public static int Networkdevice = 1;
        public static int Firewall = 2;
        public static int NAS = 3;
        public static int Router = 4;
        public static int SAN = 5;
        public static int Switch = 6;
        public static int VoipPhone = 10;
        public static int Linux = 11;
        public static int Unix = 12;
        public static int Macintosh = 13;
        public static int Webserver = 15;
        public static int Printer = 16;
        public static int Vmwareserver = 18;
        public static int Fibreswitch = 19;
        public static int UPS = 20;
        public static int WindowsCE = 22;
        public static int Hub = 40;
        public static int Bridge = 41;
        public static int Xenserver = 52;
        public static int Mailserver = 53;
        public static int FtpServer = 57;
    }
}
