/*
 * Serializes any object to a JSON string with a new JavaScriptSerializer per call, using that
 * serializer's default settings.
 */
using System.Web;
using System.Web.Script.Serialization;
namespace LS
{
    public static class JSONHelper
    {
        /// <summary>
        /// Converts an object to JSON
        /// </summary>
        public static string ToJSON(object obj)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            return serializer.Serialize(obj);
        }

    }
}
