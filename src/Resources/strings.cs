/*
 * Gives each console message and label as a read-only property that returns a fixed English
 * string, so every read yields the same text. Several are fragments, not sentences: their leading
 * or trailing spaces and punctuation expect other text beside them.
 */
namespace Resources
{
    /// <summary>
    /// The console's messages and labels.
    /// </summary>
    public static class strings
    {
        public static string CredActnHaveToSpecAction { get { return "You have to specify an action."; } }
        public static string CredActnDataAlreadyExists { get { return "This data already exists."; } }
        /// <summary>
        /// A colon with a space on each side: a separator, not a message.
        /// </summary>
        public static string CredActnMsgSpacer { get { return " : "; } }
        public static string CredActnCouldNotUpdateIPgroup { get { return "Could not update the IP range group."; } }
        public static string CredActnCouldNotSaveRangeOrder { get { return "Could not save the order of the IP ranges."; } }
        public static string CredActnCouldNotAddUser { get { return "Could not add the user: the login or password is not valid."; } }
        public static string CredActnUserPassAlreadyExists { get { return "This user and password already exist."; } }
        public static string CredActnCouldNotValidateUser { get { return "Could not validate the user: the login or password is not valid."; } }
        /// <summary>
        /// The labels WMI, AD, SNMP and SSH match the four credential kinds named in Constants, and
        /// CredActnUnknow is a fifth label beside them.
        /// </summary>
        public static string CredActnWMI { get { return "WMI"; } }
        public static string CredActnNoIp { get { return "No IP address"; } }
        public static string CredActnGroupName { get { return "Group name"; } }
        public static string CredActnLAD { get { return "AD"; } }
        public static string CredActnSNMP { get { return "SNMP"; } }
        public static string CredActnSSH { get { return "SSH"; } }
        public static string CredActnUnknow { get { return "Unknown"; } }
        public static string CredActnWindowsUser { get { return "Windows user"; } }
        public static string CredActnWindowsIP { get { return "Windows IP address"; } }
        public static string CredActnSpecificIP { get { return "specific IP address"; } }
        /// <summary>
        /// Ends with a space so the next word stands apart. CredActnAlreadyExists1 starts with a
        /// period and CredActnAlreadyExists2 with a space, so each one continues the text before
        /// it.
        /// </summary>
        public static string CredActnExampleOf { get { return "This credential is already linked to this "; } }
        public static string CredActnAlreadyExists1 { get { return ". Every "; } }
        public static string CredActnAlreadyExists2 { get { return " can hold a credential only once."; } }
    }
}
