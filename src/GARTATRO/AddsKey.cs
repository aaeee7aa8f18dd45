namespace GARTATRO
{
    /// <summary>
    /// Attribute values the pages set on their controls.
    /// </summary>
    public static class AddsKey
    {
        public const string False = "false";
    }
}
