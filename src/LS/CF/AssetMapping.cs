/*
 * Answers the asset mapping page's requests with hand-built JSON. With action rangesearch it
 * returns the scan range names as pairs. Otherwise it requires the EditConfiguration role and
 * returns, in one object built by BuildJsonScanDetails, the countries seen on assets with a
 * recorded range, the scan range names and the column titles.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using LS.WS.Exclude;
using log4net;

namespace LS.CF
{
    public static class AssetMapping
    {
        public static void Load()
        {
            HttpContext ctx = HttpContext.Current;
            if (ctx.Request["action"] == "rangesearch")
            {
                DataTable iprangeLocations = DB.ExecuteDataset("SELECT ScanRangeListName FROM [LOOKUP_IP_Scan_Ranges] ORDER BY ScanRangeListName");

                var data = new JsReturnObject();

                foreach (DataRow row in iprangeLocations.Rows)
                {
                    // Each range name is sent twice, once as the value and once as the label.
                    data.AddedRows.Add(new[] { row["ScanRangeListName"].ToString(), row["ScanRangeListName"].ToString() });
                }

                ctx.Response.Write(JSONHelper.ToJSON(data));
                return;
            }
            // The role check applies only to requests that reach this point; the rangesearch
            // branch has already returned.
            User.Current().CheckRoleRedirect(WebRole.EditConfiguration);
            
            
            DataTable iprangeLocationsR = DB.ExecuteDataset("SELECT [ScanRangeListName] FROM [LOOKUP_IP_Scan_Ranges] ORDER BY ScanRangeListName");
            DataTable iprangeCountryR = DB.ExecuteDataset("SELECT CountryFullName FROM LOOKUP_IP_Countries WHERE CountryCode IN (SELECT Last_IPCountry FROM Asset_Enumeration WHERE Last_IPRange IS NOT NULL GROUP BY Last_IPCountry) ORDER BY CountryFullName");

            ctx.Response.Write(BuildJsonScanDetails(iprangeCountryR, iprangeLocationsR));
        }

        /// <summary>
        /// Writes a grid object in which both record counts equal the country count. Each country
        /// row becomes an array of its column values, with the full name wrapped in bold tags and
        /// one extra empty cell, for example ["&lt;b&gt;France&lt;/b&gt;",""].
        /// </summary>
        private static string BuildJsonScanDetails(DataTable countries, DataTable scanRanges)
        {
            var sb = new StringBuilder();
            string count = countries.Rows.Count.ToString();

            sb.Append('{');
            sb.Append("\"iTotalRecords\":");
            sb.Append(count);
            sb.Append(',');
            sb.Append("\"iTotalDisplayRecords\":");
            sb.Append(count);
            sb.Append(',');
            sb.Append("\"aaData\":[");

            foreach (DataRow row in countries.Rows)
            {
                sb.Append('[');
                foreach (DataColumn column in countries.Columns)
                {
                    if (column.ColumnName.ToLower() == "countryfullname")
                    {
                        sb.Append(string.Format("{0},", JSONHelper.ToJSON("<b>" + row[column.ColumnName] + "</b>")));
                    }
                    else
                    {
                        sb.Append(string.Format("{0},", JSONHelper.ToJSON(row[column.ColumnName].ToString())));
                    }
                }
                // Appending the empty cell and then dropping its trailing comma closes each row
                // without a separator check.
                sb.Append("\"\",");
                sb.Remove(sb.Length - 1, 1);
                sb.Append("],");
            }

            // A trailing comma is removed only when a row was written, so an empty table still
            // gives [].
            if (countries.Rows.Count > 0) sb.Remove(sb.Length - 1, 1);
            sb.Append("],");
            sb.Append("\"scanranges\":[");

            foreach (DataRow row in scanRanges.Rows)
            {
                sb.AppendFormat("[\"{0}\",\"{1}\"],", row["ScanRangeListName"], row["ScanRangeListName"]);
            }

            if (scanRanges.Rows.Count > 0) sb.Remove(sb.Length - 1, 1);
            sb.Append("],");
            sb.Append("\"aoColumns\":[");

            foreach (DataColumn column in countries.Columns)
            {
                sb.Append("{\"sTitle\":\"" + column.ColumnName + "\"},");
            }

            // This blank title matches the extra empty cell added to every row.
            sb.Append("{\"sTitle\":\"\"},");
            sb.Remove(sb.Length - 1, 1);
            sb.Append("]}");

            return sb.ToString();
        }
    }
}
