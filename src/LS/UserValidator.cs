using System;
using System.Web;
using Microsoft.Win32;
using System.DirectoryServices.AccountManagement;
namespace LS
{
    public static class UserValidator
    {
        /// <summary>
        /// CannotValidate is kept apart from LoginFailure so callers can tell a login that could
        /// not be checked from a rejected one.
        /// </summary>
        public enum CredentialStatus
        {
            /// <summary>
            /// Credentials can't be checked for basically either the domain controller can't be reached, or the User doesn't use a domain (local system)
            /// </summary>
            CannotValidate = 1,
            LoginOK = 2,
            LoginFailure = 3
        }
        /// <summary>
        /// Validates the login credentials and returns valid or not to see if the user is allowed into our webinterface.
        /// </summary>
        public static CredentialStatus ValidateCredentials(string login, string password)
        {
            string domainName = string.Empty;
            string username = string.Empty;
            PrincipalContext pc;
            bool valid = false;
            //check if webserver doesn't use windows authentication
            try
            {
                // determine if or if not site uses anonymous access or active directory access
                string authmode = Microsoft.Win32.Registry.GetValue(Validation.Execute.logonModePath, Validation.Execute.logonMode, "").ToString();
                // Registry.GetValue returns null when the key is absent. The ToString call then
                // throws into the catch, which gives CannotValidate.
                if (authmode == Validation.Execute.requestNoCrdential)
                {
                    return CredentialStatus.CannotValidate;
                }
                // Only the exact uppercase ANO\ prefix is matched here.
                if (login.StartsWith(@"ANO\"))
                {
                    return CredentialStatus.CannotValidate;
                }

                // Parse username and domain into 2 clear variables
                var loginName = login.Split(char.Parse("\\").ToString().ToCharArray());
                domainName = loginName[0];
                username = loginName[1];
                if (domainName == @"ANO")
                {
                    // Anonymous or non-AD account, use validatecredentials on machine context
                    pc = new PrincipalContext(ContextType.Machine);
                    valid = pc.ValidateCredentials(username, password, ContextOptions.Negotiate);
                }
                else
                {
                    // Active directory, use validatecredentials on domain
                    pc = new PrincipalContext(ContextType.Domain, domainName);
                    valid = pc.ValidateCredentials(username, password);
                }
            }
            catch (Exception)
            {
                // Credentials can't be checked for several reasons, so return cannotvalidate
                // Normally credentials can't be checked for because the domaincontroller
                // couldn't be reached for some reason
                return CredentialStatus.CannotValidate;
            }
            // Check if credentials are valid or not (determined in the above function)
            if (valid)
                return CredentialStatus.LoginOK;
            else
                return CredentialStatus.LoginFailure;
        }

    }
}
