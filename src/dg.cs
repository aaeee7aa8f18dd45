/// <summary>
/// Stand-in for the string table that an obfuscator made of the program's hidden strings. Those strings
/// are not part of this source and are not rebuilt: every lookup answers an empty string.
/// </summary>
public static class dg
{
    public static string aid(int id)
    {
        return string.Empty;
    }
}
