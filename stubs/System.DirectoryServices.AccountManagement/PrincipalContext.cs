// Stand-in for System.DirectoryServices.AccountManagement (not shipped with Mono): the directory sign-in
// that checks a login against a domain or the local machine. No directory or Windows account store can
// be reached from this host, so a context can be made but checking credentials fails as a context whose
// server cannot be contacted does; the callers then treat the credentials as not checkable.
namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType
    {
        Machine = 0,
        Domain = 1
    }

    public enum ContextOptions
    {
        Negotiate = 1
    }

    public class PrincipalContext
    {
        readonly ContextType contextType;
        readonly string name;

        public PrincipalContext(ContextType contextType) : this(contextType, null) { }

        public PrincipalContext(ContextType contextType, string name)
        {
            this.contextType = contextType;
            this.name = name;
        }

        public bool ValidateCredentials(string userName, string password)
        {
            return ValidateCredentials(userName, password, ContextOptions.Negotiate);
        }

        public bool ValidateCredentials(string userName, string password, ContextOptions options)
        {
            throw new InvalidOperationException("The server could not be contacted: no " + (contextType == ContextType.Machine ? "machine account store" : "directory " + name) + " is reachable from this host.");
        }
    }
}
