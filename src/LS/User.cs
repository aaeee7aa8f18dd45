namespace LS
{
    /// <summary>
    /// Current returns null until Create has run in this session. Create never replaces an existing
    /// session user.
    /// </summary>
    public static class User
    {
        /// <summary>
        /// Returns the current user from session
        /// </summary>
        public static WebUser Current()
        {
            //Return current WebUser from session
            return (WebUser)System.Web.HttpContext.Current.Session["User"];
        }
        /// <summary>
        /// Creates a new user in session if not already exists
        /// </summary>
        public static void Create()
        {
            // Create newWebUserSession
            if (System.Web.HttpContext.Current.Session["User"] == null)
                System.Web.HttpContext.Current.Session["User"] = new WebUser();
        }
    }
}
