using System;

namespace LS
{
    public class Strings
    {
        public Strings()
        {
        }

        /// <summary>
        /// Replacement for VB equivalent to use CHR
        /// </summary>
        public static char Chr(int i)
        {
            return (char)i;
        }
        /// <summary>
        /// Strips a leading slash from a string
        /// </summary>
        public static string StripLeftSlash(string text)
        {
            // Return empty string when null is parsed
            if (text == null)
                text = string.Empty;
            // Only one slash is removed, so "//a" becomes "/a". Mid is zero-based, so index 1
            // drops just the first character.
            if (Left(text, 1) == "/")
                text = Mid(text, 1);
            return text;
        }

        /// <summary>
        /// Replacement for VB equivalent to get ascii code
        /// </summary>
        public static Int16 Asc(string String)
        {
            // Bytes come from the system default code page, so the result depends on the machine,
            // and only the first byte of a multi-byte character is returned. An empty string
            // throws IndexOutOfRangeException.
            byte[] array = System.Text.Encoding.Default.GetBytes(String);
            return array[0];
        }

        /// <summary>
        /// Checks if object is a DBNull
        /// </summary>
        public static bool IsDBNull(object o)
        {
            // Reference check against the DBNull singleton; null returns false.
            if (o == DBNull.Value)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Checks if object is a DBNull or empty string
        /// </summary>
        public static bool IsDBNullOrEmpty(object o)
        {
            // o must not be null, because only DBNull is handled before ToString is called.
            if (o == DBNull.Value)
                return true;
            else
            if (o.ToString() == string.Empty)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Replacement for VB equivalent to use LEFT on a string
        /// </summary>
        public static string Left(string text, int length)
        {
            // Return empty string when null is parsed
            if (text == null)
                text = string.Empty;
            // check if the length is valid
            if (length < 0)
                throw new ArgumentOutOfRangeException();
            // return empty string if we have nothing
            if (length == 0 || text.Length == 0)
                return string.Empty;
            // if the length is greater then or equal to the strings 
            // length then return the whole string
            if (text.Length <= length)
                return text;
            // else return the substring
            return text.Substring(0, length);
        }

        /// <summary>
        /// Replacement for VB equivalent to RIGHT a string
        /// </summary>
        ///
        public static string Right(string param, int length)
        {
            // A negative length is not checked here and makes Substring throw; zero returns an
            // empty string. Example: Right("abcdef", 2) starts at index 4 and returns "ef".
            if (param == null)
                param = string.Empty;
            // if the length is greater then or equal to the strings
            // length then return the whole string
            if (param.Length <= length)
                return param;
            //start at the index based on the lenght of the sting minus
            //the specified lenght and assign it a variable
            string result = param.Substring(param.Length - length, length);

            //return the result of the operation
            return result;
        }

        /// <summary>
        /// Replacement for VB equivalent to MID on a string
        /// </summary>
        ///
        public static string Mid(string param, int startIndex, int length)
        {
            // startIndex is zero-based, unlike in VB. Substring throws when startIndex plus length
            // runs past the end.
            if (param == null)
                param = string.Empty;
            //start at the specified index in the string ang get N number of
            //characters depending on the lenght and assign it to a variable
            string result = param.Substring(startIndex, length);

            //return the result of the operation
            return result;
        }
        /// <summary>
        /// Replacement for VB equivalent to MID on a string
        /// </summary>
        ///
        public static string Mid(string param, int startIndex)
        {
            // startIndex is zero-based. A value equal to the length returns an empty string, and a
            // larger one throws.
            if (param == null)
                param = string.Empty;
            //start at the specified index and return all characters after it
            //and assign it to a variable
            string result = param.Substring(startIndex);

            //return the result of the operation
            return result;
        }
        /// <summary>
        /// Replacement for VB equivalent to convert to upper-case
        /// </summary>
        ///
        public static string UCase(string param)
        {
            // Unlike the substring helpers, this has no null guard, and the casing follows the
            // current culture.
            return param.ToUpper();
        }
        /// <summary>
        /// Replacement for VB equivalent to convert to lower-case
        /// </summary>
        ///
        public static string LCase(string param)
        {
            // As with UCase, null throws and the current culture applies.
            return param.ToLower();
        }
        /// <summary>
        /// Replacement for VB equivalent to trim a string
        /// </summary>
        /// 
        public static string Trim(string param)
        {
            return param.Trim();
        }

        /// <summary>
        /// Replacement for VB equivalent to search within a string
        /// </summary>

        public static int InStr(string str, string searchfor)
        {
            // Returns a zero-based index and -1 when nothing is found, not VB's 1-based result. An
            // empty search string returns 0.
            if (str == null)
                str = string.Empty;
            //find the index of the first occurence of the search string
            int startIndex = str.IndexOf(searchfor, StringComparison.Ordinal);
            //return the result of the operation
            return startIndex;
        }
        /// <summary>
        /// Replacement for VB equivalent to search within a string, but reversed order
        /// </summary>
        ///
        public static int InStrRev(string str, string searchfor)
        {
            if (str == null)
                str = string.Empty;
            //find the index of the last occurence of the search string
            int startIndex = str.LastIndexOf(searchfor, StringComparison.Ordinal);
            //return the result of the operation
            return startIndex;
        }
        /// <summary>
        /// Replacement for VB equivalent to replace string with other
        /// </summary>
        ///
        public static string Replace(string str, string search, string replaceby)
        {
            if (str == null)
                str = string.Empty;
            // An empty search string makes String.Replace throw ArgumentException.
            return str.Replace(search, replaceby);
        }
        /// <summary>
        /// Replacement for VB equivalent to replace string with other
        /// </summary>
        ///
        public static string Replace(string str, string search, string replaceby, int start)
        {
            // Characters before start are kept unchanged. Example: Replace("aXaX", "X", "Y", 2)
            // gives "aX" + "aY" = "aXaY".
            if (str == null)
                str = string.Empty;
            //start at the specified index in the string ang get N number of
            //characters depending on the lenght and assign it to a variable
            string leftPart = Mid(str, 0, start);
            //start at the specified index and return all characters after it
            //and assign it to a variable
            str = Mid(str, start);
            //put together the first part of the string with the second
            //after it has been modified
            string returnValue = leftPart + str.Replace(search, replaceby);
            //return the result of the operation
            return returnValue;
        }

        /// <summary>
        /// Replaces the first occurence of search string in text
        /// </summary>
        /// <param name="text">the text to be searched</param>
        /// <param name="search">the text to search for</param>
        /// <param name="replace">the text to replace the first occurence of the 'search' with</param>
        /// <returns>the new text with the 'search' string replaced</returns>

        public static string ReplaceFirst(string text, string search, string replace)
        {
            if (text == null)
                text = string.Empty;
            // Ordinal match. Example: ReplaceFirst("a-b-c", "-", "+") gives "a+b-c". An empty
            // search matches at 0, so replace is prepended.
            int pos = text.IndexOf(search, StringComparison.Ordinal);
            if (pos < 0)
            {
                return text;
            }
            return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
        }
    }
}
