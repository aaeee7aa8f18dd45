using System;
using System.Linq;
using System.Web;
using System.Data;
namespace ExtensionMethods
{
    public static class MyExtensions
    {
        /// <summary>
        /// Extension function to check the column data type whether it is numeric type or not
        /// </summary>
        /// <returns>TRUE if numeric,FALSE otherwise</returns>
        public static bool IsNumeric(this DataColumn col)
        {
            // A null column gives false instead of throwing, because an extension method can be
            // called on a null reference.
            if (col == null)
                return false;
            // Only the built-in integer and floating-point types and decimal count as numeric;
            // char, bool and all other types give false.
            Type[] numericTypes = new[] { typeof(byte), typeof(decimal), typeof(double),  
                    typeof(Int16), typeof(Int32), typeof(Int64), typeof(sbyte),  
                    typeof(Single), typeof(UInt16), typeof(UInt32), typeof(UInt64) 
                    };
            return numericTypes.Contains(col.DataType);
        }
    }
}
