namespace LS
{
    /// <summary>
    /// Session keys of the console's own objects.
    /// </summary>
    public static class AppSessionObj
    {
        public static class Notify
        {
            /// <summary>Session key of the notice category, set to "1" when a new licence key was saved</summary>
            public const string Category = "NotifyCategory";
        }
    }
}
