namespace LS
{
    public partial class License
    {
        /// <summary>
        /// Validates a licensekey against the issuer's signature. The issuer's public key is not part of
        /// this source, so no key verifies: every key is an invalid key without a license.
        /// </summary>
        private static void ValidateLicenseKey(string licensekey, out LicenseStatus status, out LicenseType edition, out System.DateTime validto, out string orderedby, out int validdays, out string orderreference)
        {
            status = LicenseStatus.InvalidKey;
            edition = LicenseType.NoLicense;
            validto = System.DateTime.MinValue;
            orderedby = string.Empty;
            validdays = 0;
            orderreference = string.Empty;
        }
    }
}
