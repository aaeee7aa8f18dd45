using System;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Web;
namespace LS
{
    public partial class License
    {
        #region "Variables"
        /// <summary>
        /// Apart from the Edition setter, these fields are only set by the constructors, Refresh
        /// and TestLicense. ValidateLicenseKey overwrites seven of them together through its out
        /// parameters.
        /// </summary>
        private LicenseType edition;
        private DateTime validto;
        private LicenseStatus status;
        private int validdays;
        private string orderedby = string.Empty;
        private string orderreference = string.Empty;
        #endregion

        #region "Constructors"
        /// <summary>
        /// Default constructor
        /// </summary>
        public License()
        {
            // Retrieve the licensekey from SETTINGS table, and validate the key
            Refresh();
        }

        /// <summary>
        /// This constructor is used purely for testing the license
        /// </summary>
        public License(bool test)
        {
            // Only status and edition are set here. validto stays DateTime.MinValue, validdays 0
            // and the order strings empty until TestLicense runs.
            status = LicenseStatus.InvalidKey;
            edition = LicenseType.Freeware;
        }
        #endregion

        #region "Properties"
        /// <summary>
        /// Number of days the license is valid
        /// </summary>
        public int ValidDays
        {
            get { return validdays; }
        }

        /// <summary>
        /// Orderer of license
        /// </summary>
        public string Orderedby
        {
            get { return orderedby; }
        }

        /// <summary>
        /// Order reference of license
        /// </summary>
        public string OrderReference
        {
            get { return orderreference; }
        }

        /// <summary>
        /// Status of license
        /// </summary>
        public LicenseStatus Status
        {
            get { return status; }
        }

        /// <summary>
        /// When does the license expire
        /// </summary>
        public DateTime Validto
        {
            get { return validto; }
        }

        #endregion
        #region "Methods"
        /// <summary>
        /// Tests a licensekey
        /// </summary>
        public void TestLicense(string licensekey)
        {
            // Every license field is replaced, so this instance reflects the tested key rather
            // than the stored one until Refresh is called.
            ValidateLicenseKey(licensekey, out status, out edition, out validto, out orderedby, out validdays, out orderreference);
        }

        /// <summary>
        /// Refresh license (validate again)
        /// </summary>
        public void Refresh()
        {
            // Edition is reset first so an empty SETTINGS table leaves the freeware edition. The
            // other fields then keep whatever values they already held.
            edition = LicenseType.Freeware;
            var dt = DB.ExecuteDataset("SELECT * FROM SETTINGS");
            // Only the first row's LICENSEKEY is used, trimmed of surrounding whitespace before
            // validation.
            if (dt.Rows.Count > 0)
                ValidateLicenseKey(dt.Rows[0]["LICENSEKEY"].ToString().Trim(), out status, out edition, out validto, out orderedby, out validdays, out orderreference);
            dt = null;
        }

        /// <summary>
        /// Returns license type
        /// </summary>
        public LicenseType Edition
        {
            get { return edition; }
            // Setting the edition changes DisplayName and FreeOrTrial without touching Status.
            set { edition = value; }
        }

        /// <summary>
        /// Displayable licensename
        /// </summary>
        public string DisplayName
        {
            get
            {
                switch (edition)
                {
                    case LicenseType.Freeware:
                        return "Freeware";
                    case LicenseType.Trial:
                        return "Evaluation";
                    case LicenseType.Standard250:
                        return "Standard (250)";
                    case LicenseType.Standard750:
                        return "Standard (750)";
                    case LicenseType.Premium:
                        return "Premium";
                    case LicenseType.Enterprise:
                        return "Enterprise";
                    case LicenseType.Consultant:
                        return "Consultant";
                    case LicenseType.NetworkSupport:
                        return "Network Support";
                    // Any edition not listed above is shown as freeware.
                    default:
                        return "Freeware";
                }
            }
        }

        /// <summary>
        /// Returns true if license is freeware or evaluation key
        /// </summary>
        public bool FreeOrTrial
        {
            get
            {
                if (Edition == LicenseType.Freeware || Edition == LicenseType.Trial)
                    return true;
                else
                    return false;
            }
        }
        #endregion
    }
}
