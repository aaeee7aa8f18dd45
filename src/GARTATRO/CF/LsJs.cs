namespace GARTATRO.CF
{
    /// <summary>
    /// Keys of the scripts the configuration pages register.
    /// </summary>
    public static class LsJs
    {
        public const string PartnerPopUp = "PartnerPopUp";
    }
}
