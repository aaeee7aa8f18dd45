/*
 * Static helpers for an ASP.NET site. They turn database results into XML, delimited text or Excel
 * downloads written straight to the current response. They also fill action and link templates by
 * swapping tokens for asset, user and network values, and format raw values such as speeds, memory
 * sizes, dates, IP addresses and names for display. Several methods read request, session or
 * application state through HttpContext.Current, so they only work during a request. Export and
 * ExportLicense first call ValidStatus, Export sends the asset column through GetAssetID and
 * MakeTextok, and GetXML combines PathPrefix with MakeSearchImageOK. The only shared state is the
 * static searchTypes map, which ProcessSearch fills on first use.
 */
using System;
using System.Text;
using System.Web;
using System.Data;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using GemBox.Spreadsheet;
using System.Globalization;
/// <summary>
/// 
/// Genral class for the non-local specific methods
/// 
/// </summary>
/// 
namespace LS
{
    /// <summary>
    /// Holds only static members, so callers never create an instance.
    /// </summary>
    public class General
    {
        /// <summary>
        /// Maps each search type key to a case number from 0 to 14. It stays null until the first
        /// ProcessSearch call with a non-empty type, and is then reused by every later request
        /// because it is static.
        /// </summary>
        private static Dictionary<string, int> searchTypes;

        /// <summary>
        /// Returns the numeric value from convert, formatted with the dg.aid format string. Any
        /// exception, including a null tag failing in ToLower, gives an empty string instead of an
        /// error.
        /// </summary>
        public static string GetDellExpressCode(string servicetag)
        {
            string reply = string.Empty;
            try
            {
                // The whole conversion sits inside the try, so a failure in convert or in the
                // formatting both fall back to the empty reply.
                reply = convert(servicetag).ToString(dg.aid(-900315246));
            }
            catch
            {
                reply = string.Empty;
            }
            return reply;
        }

        /// <summary>
        /// Reads the lowercased input as a base-36 number whose digit values are the characters'
        /// positions in the lookup string. Reversing it first makes the last character weigh 36^0,
        /// the one before it 36^1, and so on. For a two-character tag whose first character is at
        /// position 1 and second at position 2, the result is 1*36 + 2 = 38.
        /// </summary>
        private static long convert(string s)
        {
            string code = dg.aid(-900315251);
            s = reverse(s.ToLower());
            long num = 0L;
            int i = 0;
            foreach (char c in s)
            {
                // IndexOf gives the digit value, and Math.Pow(36, i) is the place weight for the
                // i-th character counted from the right end of the original string.
                num = num + code.IndexOf(c) * (long)Math.Pow(36d, i);
                i++;
            }
            return num;
        }

        /// <summary>
        /// Copies the characters into an array and reverses them in place, because strings are
        /// immutable.
        /// </summary>
        private static string reverse(string s)
        {
            char[] charArray = s.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }
        /// <summary>
        /// Sends one of two fixed tables as an Excel download and ends the response. The request
        /// value named by the dg.aid key picks the table; any other value throws.
        /// </summary>
        public static void ExportLicense()
        {
            // Response.Redirect(string) ends the response, so execution does not continue past
            // this point when ValidStatus fails.
            if (!General.ValidStatus())
            {
                HttpContext.Current.Response.Redirect(dg.aid(-900316078));
            }
            DataTable dt = new DataTable();
            string theworksheet = string.Empty;
            string thetitle = string.Empty;
            string typemade = HttpContext.Current.Request[dg.aid(-900263530)];
            if (typemade == dg.aid(-900316083))
            {
                dt = DB.ExecuteObject(dg.aid(-900316051), new object[0]);
                theworksheet = dg.aid(-900316159);
                thetitle = dg.aid(-900316113);
                // Takes one column out of the fetched table before export, so it never appears in
                // the sheet. Remove throws if that column is missing.
                dt.Columns.Remove(dg.aid(-900231041));
            }
            else if (typemade == dg.aid(-900316034))
            {
                dt = DB.ExecuteObject(dg.aid(-900315944), new object[0]);
                theworksheet = dg.aid(-900315918);
                thetitle = dg.aid(-900316034);
                dt.Columns.Remove(dg.aid(-900316008));
            }
            else
            {
                // Neither known type was requested, so nothing has been written to the response
                // yet when this throws.
                throw new Exception(dg.aid(-900315980));
            }
            // The GemBox license has to be set before an ExcelFile is created.
            SpreadsheetInfo.SetLicense(dg.aid(-900315817));
            // Clears anything already buffered, so only the workbook bytes go into the download.
            HttpContext.Current.Response.Clear();
            HttpContext.Current.Response.ContentType = dg.aid(-900315827);
            // The download file name is built by placing the chosen title between two fixed
            // strings.
            HttpContext.Current.Response.AppendHeader(dg.aid(-900230684), dg.aid(-900230758) + thetitle + dg.aid(-900229397));
            ExcelFile ef = new ExcelFile();
            ef.Worksheets.Add(theworksheet);
            // The final true argument makes the table's column names the first inserted row.
            ef.Worksheets[0].InsertDataTable(dt, dg.aid(-900315806), true);
            int maxcols = ef.Worksheets[0].CalculateMaxUsedColumns();
            // Runs from column 0 through maxcols-1. For each used column it fits the width and
            // draws a medium black bottom border under its cell in row 0.
            for (int i = 0; i <= maxcols - 1; i++)
            {
                ef.Worksheets[0].Columns[i].AutoFit();
                ef.Worksheets[0].Rows[0].Cells[i].Style.Borders.SetBorders(MultipleBorders.Bottom, Color.Black, LineStyle.Medium);
            }
            ef.SaveXls(HttpContext.Current.Response.OutputStream);
            ef = null;
            // Response.End stops the request here, so nothing after this call runs.
            HttpContext.Current.Response.End();
        }

        /// <summary>
        /// Swaps two different substrings for the same replacement. The inner Replace runs first,
        /// then the outer one runs on its result.
        /// </summary>
        public static string FixMessage(string message)
        {
            return Strings.Replace(Strings.Replace(message, dg.aid(-900315799), dg.aid(-900315874)), dg.aid(-900255280), dg.aid(-900315874));
        }

        /// <summary>
        /// Exports the result of a named query, report or fixed dataset as XML, delimited text or
        /// Excel. The query name, title, output type and parameters all come from the request. When
        /// the type matches none of the three, nothing is written and the method just releases its
        /// buffers.
        /// </summary>
        public static void Export()
        {
            if (!General.ValidStatus())
            {
                HttpContext.Current.Response.Redirect(dg.aid(-900316078));
            }
            // The query name is read once here. Later branches read the same request value again
            // instead of using this variable.
            string lsqueryid = HttpContext.Current.Request[dg.aid(-900315901)];
            string errors = string.Empty;
            string thetitle = dg.aid(-900315895);
            StringBuilder sb = new StringBuilder();
            string theformat = User.Current().DateFormat;
            // The title comes from the explicit title parameter when present, otherwise from a
            // fixed title for the special query name, otherwise from a database lookup keyed by
            // the query name.
            if (HttpContext.Current.Request[dg.aid(-900315868)] != null)
            {
                thetitle = HttpContext.Current.Request[dg.aid(-900315868)];
            }
            else if (HttpContext.Current.Request[dg.aid(-900315901)] == dg.aid(-900315864))
            {
                thetitle = dg.aid(-900315682);
            }
            else
            {
                try
                {
                    string qyname = dg.aid(-900315700);
                    object[] parameters = new object[1];
                    parameters[0] = DB.NewDBParameter(dg.aid(-900245357), HttpContext.Current.Request[dg.aid(-900315901)]);
                    // Takes the title from a named column of the lookup's first row. If there are
                    // no rows or the column is missing, the exception message goes into errors and
                    // the default title stays.
                    thetitle = DB.ExecuteObject(qyname, parameters).Rows[0][dg.aid(-900315678)].ToString();
                }
                catch (Exception e)
                {
                    errors = e.Message;
                }
            }
            List<object> param = new List<object>();
            // Query-string keys whose first character matches the marker become DB parameters
            // named after the key itself.
            foreach (string element in HttpContext.Current.Request.QueryString.Keys)
            {
                try
                {
                    // An empty key throws in Substring and a null key throws on access. The empty
                    // catch skips both, so such keys are simply ignored.
                    if (element.Substring(0, 1) == dg.aid(-900317137))
                    {
                        param.Add(DB.NewDBParameter(element, HttpContext.Current.Request.QueryString[element]));
                    }
                }
                catch (Exception)
                {
                }
            }
            DataTable dtresult = null;
            // Only the report branch gets the collected parameters. The special dataset and plain
            // named queries run with none.
            if (HttpContext.Current.Request[dg.aid(-900315901)] == dg.aid(-900315864))
            {
                dtresult = DB.ExecuteDataset(dg.aid(-900315760), new object[0]);
            }
            else if (General.IsReport(HttpContext.Current.Request[dg.aid(-900315901)]))
            {
                dtresult = DB.ExecuteReport(lsqueryid, out errors, param.ToArray());
            }
            else
            {
                dtresult = DB.ExecuteObject(HttpContext.Current.Request[dg.aid(-900315901)], out errors, new object[0]);
            }
            // Each column removal has its own try, so a column that is missing from one result
            // does not stop the other removals.
            try
            {
                dtresult.Columns.Remove(dg.aid(-900250176));
            }
            catch
            {
            }
            try
            {
                dtresult.Columns.Remove(dg.aid(-900242432));
            }
            catch
            {
            }
            try
            {
                dtresult.Columns.Remove(dg.aid(-900314507));
            }
            catch
            {
            }
            // Rewrites every value in this column through GetAssetID and then renames the column,
            // so the export shows the cleaned value under the new header.
            if (dtresult.Columns.Contains(dg.aid(-900314522)))
            {
                foreach (DataRow dr in dtresult.Rows)
                {
                    dr[dg.aid(-900314522)] = General.GetAssetID(dr[dg.aid(-900314522)].ToString());
                }
                dtresult.Columns[dg.aid(-900314522)].ColumnName = dg.aid(-900314604);
            }
            // ToLower runs on the raw request value, so the output-type parameter has to be
            // present or this line throws.
            string type = HttpContext.Current.Request[dg.aid(-900314620)].ToLower();
            if (type == dg.aid(-900314569))
            {
                HttpContext.Current.Response.ContentType = dg.aid(-900314583);
                HttpContext.Current.Response.AppendHeader(dg.aid(-900230684), dg.aid(-900230758) + HttpContext.Current.Request[dg.aid(-900315901)] + dg.aid(-900229297));
                // DataTable.WriteXml needs a non-empty TableName, so the title is copied there
                // before writing.
                dtresult.TableName = thetitle;
                dtresult.WriteXml(HttpContext.Current.Response.OutputStream);
            }
            else if (type == dg.aid(-900314563))
            {
                HttpContext.Current.Response.ContentType = dg.aid(-900314429);
                HttpContext.Current.Response.AppendHeader(dg.aid(-900230684), dg.aid(-900230758) + HttpContext.Current.Request[dg.aid(-900315901)] + dg.aid(-900314400));
                // Builds the delimited text by hand, with each cell written through the same
                // format string and each line ended with the same terminator.
                sb.Clear();
                foreach (DataColumn dc in dtresult.Columns)
                {
                    // Lowercases the column name before checking it against the two excluded
                    // names. The same check is repeated per cell below, so the header and the data
                    // cells skip the same columns.
                    if (dc.ColumnName.ToLower() != dg.aid(-900242432) && dc.ColumnName.ToLower() != dg.aid(-900314475))
                    {
                        sb.AppendFormat(dg.aid(-900314489), dc.ColumnName);
                    }
                }
                sb.Append(dg.aid(-900314486));
                foreach (DataRow dr2 in dtresult.Rows)
                {
                    foreach (DataColumn dc2 in dtresult.Columns)
                    {
                        if (dc2.ColumnName.ToLower() == dg.aid(-900242432) || dc2.ColumnName.ToLower() == dg.aid(-900314475))
                        {
                            continue;
                        }
                        // Columns whose DataType matches the type named by the lookup string are
                        // written with the user's date format. A DBNull or other value that cannot
                        // be cast to DateTime becomes an empty cell.
                        if (dc2.DataType == Type.GetType(dg.aid(-900314447)))
                        {
                            try
                            {
                                sb.AppendFormat(dg.aid(-900314489), ((DateTime)dr2[dc2.ColumnName]).ToString(theformat));
                            }
                            catch (Exception)
                            {
                                sb.AppendFormat(dg.aid(-900314489), string.Empty);
                            }
                        }
                        else
                        {
                            // Non-date values are converted with ToString, and one substring is
                            // replaced in each before the value is written.
                            sb.AppendFormat(dg.aid(-900314489), dr2[dc2.ColumnName].ToString().Replace(dg.aid(-900314453), dg.aid(-900314285)));
                        }
                    }
                    // Drops the last character appended for the row before adding the line
                    // terminator, so each data line loses one trailing character from its final
                    // cell format.
                    sb.Remove(sb.Length - 1, 1);
                    sb.Append(dg.aid(-900314486));
                }
                HttpContext.Current.Response.Write(sb.ToString());
            }
            else if (type == dg.aid(-900314589))
            {
                // Same Excel path as ExportLicense, but the file name comes from the query name
                // and the worksheet name is fixed.
                SpreadsheetInfo.SetLicense(dg.aid(-900315817));
                HttpContext.Current.Response.Clear();
                HttpContext.Current.Response.ContentType = dg.aid(-900315827);
                HttpContext.Current.Response.AppendHeader(dg.aid(-900230684), dg.aid(-900230758) + HttpContext.Current.Request[dg.aid(-900315901)] + dg.aid(-900229397));
                ExcelFile ef = new ExcelFile();
                ef.Worksheets.Add(dg.aid(-900314278));
                ef.Worksheets[0].InsertDataTable(dtresult, dg.aid(-900315806), true);
                int maxcols = ef.Worksheets[0].CalculateMaxUsedColumns();
                for (int i = 0; i <= maxcols - 1; i++)
                {
                    ef.Worksheets[0].Columns[i].AutoFit();
                    ef.Worksheets[0].Rows[0].Cells[i].Style.Borders.SetBorders(MultipleBorders.Bottom, Color.Black, LineStyle.Medium);
                }
                ef.SaveXls(HttpContext.Current.Response.OutputStream);
                ef = null;
                // Because Response.End stops the request, the cleanup below runs only for the XML
                // and text outputs.
                HttpContext.Current.Response.End();
            }
            sb.Clear();
            dtresult.Dispose();
        }

        /// <summary>
        /// Returns true when the lookup for this server name gives no rows, and false as soon as it
        /// gives at least one.
        /// </summary>
        public static bool ServiceDown(string servername)
        {
            string sql = dg.aid(-900314291);
            object[] parameters = new object[1];
            parameters[0] = DB.NewDBParameter(dg.aid(-900314166), servername);
            DataTable dt = DB.ExecuteDataset(sql, parameters);
            bool result;
            if (dt.Rows.Count == 0)
            {
                dt = null;
                result = true;
            }
            else
            {
                dt = null;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Formats a raw number as a truncated whole count of thousands, millions or billions, each
        /// with its own suffix. For example, 2,500,000,000 gives 2 with the billions suffix,
        /// 150,000,000 gives 150 with the millions suffix, and 999 gives 0 with the thousands
        /// suffix. thespeed must not be null, because ToString is called outside the try.
        /// </summary>
        public static string GetSpeed(object thespeed)
        {
            string speed = thespeed.ToString();
            // Input equal to this one fixed string returns an empty result before any parsing.
            if (speed == dg.aid(-900248245))
            {
                return string.Empty;
            }
            string result;
            try
            {
                if (Convert.ToDouble(speed) >= 1E+09)
                {
                    double speedroundup = Math.Truncate(Convert.ToDouble(speed) / 1000.0 / 1000.0 / 1000.0);
                    // Math.Truncate drops the fraction rather than rounding, and InvariantCulture
                    // keeps the digits free of culture-specific formatting.
                    result = speedroundup.ToString(CultureInfo.InvariantCulture) + dg.aid(-900314120);
                }
                else if (Convert.ToDouble(speed) >= 1E+06)
                {
                    double speedroundup2 = Math.Truncate(Convert.ToDouble(speed) / 1000.0 / 1000.0);
                    result = speedroundup2.ToString(CultureInfo.InvariantCulture) + dg.aid(-900314132);
                }
                else
                {
                    result = Math.Truncate(Convert.ToDouble(speed) / 1000.0).ToString(CultureInfo.InvariantCulture) + dg.aid(-900314224);
                }
            }
            catch
            {
                return speed;
            }
            return result;
        }

        /// <summary>
        /// Upper-cases the part Strings.Left returns and lower-cases the part Strings.Mid returns
        /// from position 1. text must be a string when it is not empty, because the cast would fail
        /// otherwise, and a null text throws in ToString. An empty value returns a fixed string.
        /// </summary>
        public static string MakeTextok(object text)
        {
            if (!string.IsNullOrEmpty(text.ToString()))
            {
                return Strings.UCase(Strings.Left((string)text, 1)) + Strings.LCase(Strings.Mid((string)text, 1));
            }
            return dg.aid(-900314236);
        }

        /// <summary>
        /// Splits the name on dots and joins the parts with a fixed separator after a fixed prefix,
        /// so "a.b.c" becomes the prefix followed by a, b and c with the separator between each. A
        /// blank or whitespace-only name returns an empty string.
        /// </summary>
        public static string ConvertDNSToADSI(string DNSName)
        {
            string buildname = null;
            string[] splitarray = null;
            string Result = null;
            if (!string.IsNullOrEmpty(Strings.Trim(DNSName)))
            {
                splitarray = DNSName.Split(new char[]
                {
                    '.'
                });
                Result = dg.aid(-900314186) + string.Join(dg.aid(-900314180), splitarray);
                buildname = Result;
            }
            else
            {
                buildname = string.Empty;
            }
            splitarray = null;
            return buildname;
        }

        /// <summary>
        /// Turns three substrings into one common replacement and removes three others. The
        /// separator and prefix it handles are the same ones ConvertDNSToADSI inserts, so it strips
        /// that method's additions from a name. The steps run in sequence, so each one sees the
        /// output of the ones before it.
        /// </summary>
        public static string CleanOU(string text)
        {
            text = text.Replace(dg.aid(-900314207), dg.aid(-900238475));
            text = text.Replace(dg.aid(-900314180), dg.aid(-900238475));
            text = text.Replace(dg.aid(-900315050), dg.aid(-900238475));
            text = text.Replace(dg.aid(-900315045), string.Empty);
            text = text.Replace(dg.aid(-900314186), string.Empty);
            text = text.Replace(dg.aid(-900315071), string.Empty);
            return text;
        }

        /// <summary>
        /// Fills two tokens in a link template. The model is URL-encoded but the asset tag is
        /// inserted as given.
        /// </summary>
        public static string fixlink(string text, string assettag, string model)
        {
            text = text.Replace(dg.aid(-900315017), assettag);
            text = text.Replace(dg.aid(-900315034), HttpUtility.UrlEncode(model));
            return text;
        }

        /// <summary>
        /// Reads the service version from the first row of a dataset and the web version from a
        /// text file under the application root. Both are returned through out parameters. An empty
        /// dataset throws at Rows[0].
        /// </summary>
        public static void GetCurrentVersion(out string webversion, out string serviceversion)
        {
            DataTable dt = DB.ExecuteDataset(dg.aid(-900315032), new object[0]);
            serviceversion = dt.Rows[0][dg.aid(-900259665)].ToString();
            dt = null;
            StreamReader sr = null;
            sr = System.IO.File.OpenText(HttpContext.Current.Server.MapPath(dg.aid(-900315090)));
            string buildnumber = sr.ReadToEnd();
            sr.Close();
            int vl = 0;
            // Strings.InStr returns -1 when the marker is absent, which gives an empty web
            // version. Otherwise four characters are taken starting one position past the marker's
            // index.
            vl = Strings.InStr(buildnumber, dg.aid(-900314914));
            if (vl > -1)
            {
                buildnumber = Strings.Mid(buildnumber, vl + 1, 4);
            }
            else
            {
                buildnumber = string.Empty;
            }
            sr.Dispose();
            sr = null;
            webversion = buildnumber;
        }

        /// <summary>
        /// When the marker is present, the value is split on backslashes and the second part is
        /// returned through MakeTextok. For example, "DOMAIN\host" gives MakeTextok("host").
        /// Without a backslash, array[1] throws and the catch returns the input unchanged. Without
        /// the marker, the input is returned as is.
        /// </summary>
        public static string GetAssetID(string AssetID)
        {
            string[] array = null;
            if (Strings.InStr(AssetID, dg.aid(-900314938)) != -1)
            {
                string result;
                try
                {
                    array = AssetID.Split(new char[]
                    {
                        '\\'
                    });
                    result = General.MakeTextok(array[1]);
                }
                catch
                {
                    result = AssetID;
                }
                return result;
            }
            return AssetID;
        }

        /// <summary>
        /// For type 4, the thumbnail must contain a backslash. The two halves are put back in
        /// reverse order between three fixed strings, and a missing backslash makes array[1] throw
        /// an uncaught exception. Every other type just gets a fixed prefix.
        /// </summary>
        public static string MakeSearchImageOK(string thumbnail, int type)
        {
            if (type == 4)
            {
                string[] array = null;
                array = thumbnail.Split(new char[]
                {
                    '\\'
                });
                return string.Concat(new string[]
                {
                    dg.aid(-900314930),
                    array[1],
                    dg.aid(-900314909),
                    array[0],
                    dg.aid(-900314988)
                });
            }
            return dg.aid(-900237867) + thumbnail;
        }

        /// <summary>
        /// Gives true only when Convert.ToBoolean accepts the value and returns true, such as
        /// "True" or a non-zero number. DBNull and empty text give false, a null argument throws in
        /// ToString, and text that is not a boolean makes Convert throw FormatException.
        /// </summary>
        public static bool Locked(object obj)
        {
            bool returnvalue = false;
            if (obj == DBNull.Value)
            {
                returnvalue = false;
            }
            else if (string.IsNullOrEmpty(obj.ToString()))
            {
                returnvalue = false;
            }
            else if (Convert.ToBoolean(obj))
            {
                returnvalue = true;
            }
            return returnvalue;
        }

        /// <summary>
        /// Fills the MAC, action-path and IP tokens in a command template, then wraps the result in
        /// a fixed string on both ends. Because the final Replace calls run after the substitution,
        /// the inserted values are also changed by them.
        /// </summary>
        public static string getwol(string text, string mac, bool removepoint, string actionpath, string ipaddress)
        {
            string result = null;
            int lastpos = 0;
            if (removepoint)
            {
                // With removepoint set, one substring is removed from the MAC before it is
                // inserted.
                result = Strings.Replace(text, dg.aid(-900315003), Strings.Replace(mac, dg.aid(-900255102), string.Empty));
            }
            else
            {
                result = Strings.Replace(text, dg.aid(-900315003), mac);
            }
            result = Strings.Replace(result, dg.aid(-900314999), actionpath);
            // Anything from the marker onward is cut from the IP address and the rest is trimmed,
            // so a list or annotated address leaves only its first entry. An address without the
            // marker is used whole.
            lastpos = Strings.InStr(ipaddress, dg.aid(-900314970));
            if (lastpos > -1)
            {
                ipaddress = Strings.Left(ipaddress, lastpos - 1).Trim();
            }
            result = Strings.Replace(result, dg.aid(-900314962), ipaddress);
            return dg.aid(-900255593) + Strings.Replace(Strings.Replace(result, dg.aid(-900314453), string.Empty), dg.aid(-900314938), dg.aid(-900314788)) + dg.aid(-900255593);
        }

        /// <summary>
        /// Fills the asset, user, network and path tokens in an action template, then wraps the
        /// result in the same fixed string used by getwol. Unlike getwol, one substring is replaced
        /// rather than removed, and the IP is inserted untrimmed.
        /// </summary>
        public static string Getaction(string text, string assetname, string domain, string username, string userdomain, string tag, string ipaddress, string fqdn, string scanserver, string mac, string dnsname, string assettype, string actionpath)
        {
            string result = null;
            // Two different tokens both take the asset name.
            result = Strings.Replace(text, dg.aid(-900314813), assetname);
            result = Strings.Replace(result, dg.aid(-900314766), assetname);
            result = Strings.Replace(result, dg.aid(-900314784), domain);
            result = Strings.Replace(result, dg.aid(-900314863), tag);
            result = Strings.Replace(result, dg.aid(-900314875), username);
            result = Strings.Replace(result, dg.aid(-900314828), userdomain);
            result = Strings.Replace(result, dg.aid(-900314962), ipaddress);
            result = Strings.Replace(result, dg.aid(-900314847), fqdn);
            result = Strings.Replace(result, dg.aid(-900314668), scanserver);
            result = Strings.Replace(result, dg.aid(-900314999), actionpath);
            result = Strings.Replace(result, dg.aid(-900315003), mac);
            result = Strings.Replace(result, dg.aid(-900314687), dnsname);
            string asset = string.Empty;
            // For the matching asset type, the target is the FQDN, or the asset name when the FQDN
            // is empty. Every other type uses the IP address.
            if (assettype == dg.aid(-900314639))
            {
                if (fqdn != string.Empty)
                {
                    asset = fqdn;
                }
                else
                {
                    asset = assetname;
                }
            }
            else
            {
                asset = ipaddress;
            }
            result = Strings.Replace(result, dg.aid(-900314632), asset);
            return dg.aid(-900255593) + Strings.Replace(Strings.Replace(result, dg.aid(-900314453), dg.aid(-900314730)), dg.aid(-900314938), dg.aid(-900314788)) + dg.aid(-900255593);
        }

        /// <summary>
        /// The user-side counterpart of Getaction. It fills the user, contact and directory tokens
        /// plus the action path, and uses the same final replacements and wrapping.
        /// </summary>
        public static string Getuseraction(string text, string Username, string userdomain, string displayname, string telephone, string Fax, string Mobile, string email, string ou, string cn, string actionpath)
        {
            string result = null;
            result = Strings.Replace(text, dg.aid(-900314875), Username);
            result = Strings.Replace(result, dg.aid(-900314828), userdomain);
            result = Strings.Replace(result, dg.aid(-900314727), displayname);
            result = Strings.Replace(result, dg.aid(-900314699), telephone);
            result = Strings.Replace(result, dg.aid(-900314717), Fax);
            result = Strings.Replace(result, dg.aid(-900313513), Mobile);
            result = Strings.Replace(result, dg.aid(-900313512), email);
            result = Strings.Replace(result, dg.aid(-900313526), ou);
            result = Strings.Replace(result, dg.aid(-900313473), cn);
            result = Strings.Replace(result, dg.aid(-900314999), actionpath);
            return dg.aid(-900255593) + Strings.Replace(Strings.Replace(result, dg.aid(-900314453), dg.aid(-900314730)), dg.aid(-900314938), dg.aid(-900314788)) + dg.aid(-900255593);
        }

        /// <summary>
        /// Returns a fixed marker string when sessie matches the request's section value or its
        /// query name. It also returns the marker when no section is given and sessie is the
        /// default section. Otherwise it returns an empty string.
        /// </summary>
        public static string getclass(string sessie)
        {
            if (HttpContext.Current.Request[dg.aid(-900313500)] == sessie || (string.IsNullOrEmpty(HttpContext.Current.Request[dg.aid(-900313500)]) && sessie == dg.aid(-900313495)) || HttpContext.Current.Request[dg.aid(-900315901)] == sessie)
            {
                return dg.aid(-900313571);
            }
            return string.Empty;
        }

        /// <summary>
        /// Like getclass but checks two other request values with a different default. A non-match
        /// returns a second fixed string rather than an empty one.
        /// </summary>
        public static string getSubclass(string sessie)
        {
            if (HttpContext.Current.Request[dg.aid(-900313585)] == sessie || HttpContext.Current.Request[dg.aid(-900313551)] == sessie || (string.IsNullOrEmpty(HttpContext.Current.Request[dg.aid(-900313585)]) && sessie == dg.aid(-900313564)))
            {
                return dg.aid(-900313571);
            }
            return dg.aid(-900313387);
        }

        /// <summary>
        /// Removes five substrings in sequence and trims the ends. The last substring is the same
        /// marker getwol uses to cut the IP address.
        /// </summary>
        public static string RemoveJunk(string text)
        {
            text = Strings.Replace(text, dg.aid(-900313404), string.Empty);
            text = Strings.Replace(text, dg.aid(-900313398), string.Empty);
            text = Strings.Replace(text, dg.aid(-900313345), string.Empty);
            text = Strings.Replace(text, dg.aid(-900313369), string.Empty);
            text = Strings.Replace(text, dg.aid(-900314970), string.Empty);
            return text.Trim();
        }

        /// <summary>
        /// Compares the first eight characters, lowercased with the invariant culture, against
        /// three fixed prefixes. Names shorter than eight characters are never reports, and a null
        /// name throws.
        /// </summary>
        public static bool IsReport(string sqlname)
        {
            if (sqlname.Length < 8)
            {
                return false;
            }
            if (sqlname.Substring(0, 8).ToLowerInvariant() == dg.aid(-900313362) || sqlname.Substring(0, 8).ToLowerInvariant() == dg.aid(-900313441) || sqlname.Substring(0, 8).ToLowerInvariant() == dg.aid(-900313472))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Wraps every occurrence of search in a fixed opening and closing string. An empty text
        /// returns null rather than an empty string.
        /// </summary>
        public static string MakeLineok(object text, string search)
        {
            string returnvalue = null;
            if (!string.IsNullOrEmpty(text.ToString()))
            {
                returnvalue = Strings.Replace((string)text, search, dg.aid(-900313423) + search + dg.aid(-900313436));
            }
            return returnvalue;
        }

        /// <summary>
        /// Returns the first cell of the first row of the lookup for obj. Any failure, including an
        /// empty result, gives an empty string.
        /// </summary>
        public static string GetObjecttype(string obj)
        {
            string returnvalue = null;
            DataTable dt = new DataTable();
            try
            {
                string sqlname = dg.aid(-900313259);
                object[] parameters = new object[1];
                parameters[0] = DB.NewDBParameter(dg.aid(-900313234), obj);
                dt = DB.ExecuteDataset(sqlname, parameters);
                returnvalue = dt.Rows[0][0].ToString();
            }
            catch
            {
                returnvalue = string.Empty;
            }
            dt = null;
            return returnvalue;
        }

        /// <summary>
        /// Any edition other than Freeware counts as valid. The session entry must hold a WebUser,
        /// or the cast or the property access throws.
        /// </summary>
        public static bool ValidStatus()
        {
            return ((WebUser)HttpContext.Current.Session[dg.aid(-900313325)]).License.Edition != LicenseType.Freeware;
        }

        /// <summary>
        /// The first two characters of dateformat choose one of three exact parse patterns. An
        /// empty date or an unrecognised format returns default(DateTime). A date that does not fit
        /// the chosen pattern makes ParseExact throw, and that exception is not caught.
        /// </summary>
        public static DateTime fixdate(string thedate, string dateformat)
        {
            DateTime datetime = default(DateTime);
            if (!string.IsNullOrEmpty(thedate))
            {
                string formatstart;
                if ((formatstart = Strings.Left(dateformat, 2)) != null)
                {
                    if (!(formatstart == dg.aid(-900313339)))
                    {
                        if (!(formatstart == dg.aid(-900313332)))
                        {
                            if (formatstart == dg.aid(-900313293))
                            {
                                // Only for the third format is one substring in the date replaced
                                // before parsing, so the text matches the pattern's separator.
                                thedate = Strings.Replace(thedate, dg.aid(-900313128), dg.aid(-900313152));
                                datetime = DateTime.ParseExact(thedate, dg.aid(-900313144), CultureInfo.InvariantCulture);
                            }
                        }
                        else
                        {
                            datetime = DateTime.ParseExact(thedate, dg.aid(-900313303), CultureInfo.InvariantCulture);
                        }
                    }
                    else
                    {
                        datetime = DateTime.ParseExact(thedate, dg.aid(-900313286), CultureInfo.InvariantCulture);
                    }
                }
            }
            return datetime;
        }

        public static object IPtoIPnumeric(string Ipadres)
        {
            object returnvalue = null;
            string[] parts = null;
            returnvalue = DBNull.Value;
            if (!string.IsNullOrEmpty(Ipadres))
            {
                try
                {
                    parts = Ipadres.Split(new char[]
                    {
                        '.'
                    });
                    // returnvalue is typed object, but from here on it holds a string, because
                    // each + joins it to a string.
                    returnvalue = parts[0];
                    for (int x = 1; x <= 3; x++)
                    {
                        switch (parts[x].Length)
                        {
                            case 1:
                                returnvalue = returnvalue + dg.aid(-900238467) + parts[x];
                                break;
                            case 2:
                                returnvalue = returnvalue + dg.aid(-900248245) + parts[x];
                                break;
                            case 3:
                                returnvalue = returnvalue + parts[x];
                                break;
                        }
                    }
                }
                catch
                {
                    returnvalue = DBNull.Value;
                }
            }
            parts = null;
            return returnvalue;
        }

        /// <summary>
        /// Appends the fixed separator to the application path unless the path already equals it.
        /// The check is for equality, not for a matching last character.
        /// </summary>
        public static string PathPrefix()
        {
            string serverpath = HttpContext.Current.Request.ApplicationPath;
            if (serverpath != dg.aid(-900313152))
            {
                serverpath += dg.aid(-900313152);
            }
            return serverpath;
        }

        /// <summary>
        /// Searches with two patterns: q with a wildcard after it, and q with wildcards on both
        /// sides. It returns one fixed-markup block per matching row, or an empty string when
        /// nothing matches.
        /// </summary>
        public static string GetXML(string q)
        {
            string wildcardbefore = q + dg.aid(-900251154);
            string wildcardafter = dg.aid(-900251154) + q + dg.aid(-900251154);
            string sqlname = dg.aid(-900313113);
            object[] parameters = new object[2];
            parameters[0] = DB.NewDBParameter(dg.aid(-900313200), wildcardbefore);
            parameters[1] = DB.NewDBParameter(dg.aid(-900313209), wildcardafter);
            DataTable dt = DB.ExecuteObject(sqlname, parameters);
            StringBuilder sb = new StringBuilder();
            try
            {
                // If any row fails, for example when the type column does not unbox to int or a
                // type-4 thumbnail has no backslash, the catch ends the loop. The text built up to
                // that point is returned.
                if (dt.Rows.Count != 0)
                {
                    sb.Append(dg.aid(-900313203));
                    foreach (DataRow dr in dt.Rows)
                    {
                        sb.Append(dg.aid(-900313167));
                        sb.Append(dg.aid(-900313177));
                        sb.Append(HttpContext.Current.Server.HtmlEncode(dr[dg.aid(-900233878)].ToString()));
                        sb.Append(dg.aid(-900313171));
                        sb.Append(dg.aid(-900314030));
                        // The type column is used twice, once as text above and once here, unboxed
                        // to int, to choose how the thumbnail path is built.
                        sb.Append(HttpContext.Current.Server.HtmlEncode(General.PathPrefix() + Strings.StripLeftSlash(General.MakeSearchImageOK(dr[dg.aid(-900314024)].ToString(), (int)dr[dg.aid(-900233878)]))));
                        sb.Append(dg.aid(-900314040));
                        sb.Append(dg.aid(-900313987));
                        sb.Append(HttpContext.Current.Server.HtmlEncode(dr[dg.aid(-900314013)].ToString().Trim()));
                        sb.Append(dg.aid(-900314095));
                        sb.Append(dg.aid(-900314106));
                        sb.Append(HttpContext.Current.Server.HtmlEncode(dr[dg.aid(-900314100)].ToString().Trim()));
                        sb.Append(dg.aid(-900314064));
                        sb.Append(dg.aid(-900314075));
                        sb.Append(HttpContext.Current.Server.HtmlEncode(dr[dg.aid(-900314069)].ToString().Trim()));
                        sb.Append(dg.aid(-900313889));
                        sb.Append(dg.aid(-900313916));
                    }
                    sb.Append(dg.aid(-900313911));
                }
            }
            catch
            {
            }
            dt = null;
            return sb.ToString();
        }

        /// <summary>
        /// Walks the OU tree depth first, appending one entry per child followed by that child's
        /// own children. Level 1 gets no indent fragment, and level 3 gets two. OUs with a
        /// non-empty Total become links carrying the encoded path and domain plus the count. The
        /// others show only the display name.
        /// </summary>
        public static void GenerateComputerOU(OU masterou, ref string content)
        {
            foreach (OU o in masterou.Children.Keys)
            {
                content += dg.aid(-900313860);
                for (int l = 2; l <= o.Level; l++)
                {
                    content += dg.aid(-900313929);
                }
                content += dg.aid(-900313790);
                if (!string.IsNullOrEmpty(o.Total))
                {
                    content += dg.aid(-900313827);
                    content += General.PathPrefix();
                    content += dg.aid(-900313843);
                    content += HttpUtility.UrlEncode(o.Fullpath);
                    content += dg.aid(-900313639);
                    content += HttpUtility.UrlEncode(o.Domain);
                    content += dg.aid(-900313655);
                    content += HttpUtility.UrlEncode(o.Fullpath);
                    content += dg.aid(-900314453);
                    content += dg.aid(-900313603);
                    // The order matters here. The marker is escaped first, and only then is the
                    // second substring turned into the marker. Doing it the other way round would
                    // also escape the markers just added.
                    content += Strings.Replace(Strings.Replace(o.Displayname, dg.aid(-900314970), dg.aid(-900245711)), dg.aid(-900313709), dg.aid(-900314970));
                    content += dg.aid(-900229990);
                    content += dg.aid(-900313702);
                    content += o.Total + dg.aid(-900245704);
                }
                else
                {
                    content += Strings.Replace(Strings.Replace(o.Displayname, dg.aid(-900314970), dg.aid(-900245711)), dg.aid(-900313709), dg.aid(-900314970));
                }
                content += dg.aid(-900315874);
                General.GenerateComputerOU(o, ref content);
            }
        }

        /// <summary>
        /// Same walk and escaping as GenerateComputerOU, but the link does not start with
        /// PathPrefix.
        /// </summary>
        public static void GenerateUserOU(OU masterou, ref string content)
        {
            foreach (OU o in masterou.Children.Keys)
            {
                content += dg.aid(-900313860);
                for (int l = 2; l <= o.Level; l++)
                {
                    content += dg.aid(-900313929);
                }
                content += dg.aid(-900313790);
                if (!string.IsNullOrEmpty(o.Total))
                {
                    content += dg.aid(-900313727);
                    content += HttpUtility.UrlEncode(o.Fullpath);
                    content += dg.aid(-900313639);
                    content += HttpUtility.UrlEncode(o.Domain);
                    content += dg.aid(-900313655);
                    content += HttpUtility.UrlEncode(o.Fullpath);
                    content += dg.aid(-900314453);
                    content += dg.aid(-900313603);
                    content += Strings.Replace(Strings.Replace(o.Displayname, dg.aid(-900314970), dg.aid(-900245711)), dg.aid(-900313709), dg.aid(-900314970));
                    content += dg.aid(-900229990);
                    content += dg.aid(-900313702);
                    content += o.Total + dg.aid(-900245704);
                }
                else
                {
                    content += Strings.Replace(Strings.Replace(o.Displayname, dg.aid(-900314970), dg.aid(-900245711)), dg.aid(-900313709), dg.aid(-900314970));
                }
                content += dg.aid(-900315874);
                General.GenerateUserOU(o, ref content);
            }
        }

        /// <summary>
        /// Turns a search type and value into an application-relative URL. An unknown type leaves
        /// the result empty, so only PathPrefix is returned. An empty type builds the general
        /// search link with q appended without URL encoding.
        /// </summary>
        public static string ProcessSearch(string t, string s, string q)
        {
            string result = string.Empty;
            if (!string.IsNullOrEmpty(t))
            {
                string text = t;
                if (text != null)
                {
                    // The map is built on the first call and kept for later calls, so a lookup
                    // does not repeat the fifteen Add calls each time.
                    if (searchTypes == null)
                    {
                        Dictionary<string, int> dictionary = new Dictionary<string, int>(15);
                        dictionary.Add(dg.aid(-900244109), 0);
                        dictionary.Add(dg.aid(-900250532), 1);
                        dictionary.Add(dg.aid(-900250556), 2);
                        dictionary.Add(dg.aid(-900250548), 3);
                        dictionary.Add(dg.aid(-900250508), 4);
                        dictionary.Add(dg.aid(-900250500), 5);
                        dictionary.Add(dg.aid(-900250524), 6);
                        dictionary.Add(dg.aid(-900250516), 7);
                        dictionary.Add(dg.aid(-900250604), 8);
                        dictionary.Add(dg.aid(-900304296), 9);
                        dictionary.Add(dg.aid(-900304305), 10);
                        dictionary.Add(dg.aid(-900304266), 11);
                        dictionary.Add(dg.aid(-900304259), 12);
                        dictionary.Add(dg.aid(-900304284), 13);
                        dictionary.Add(dg.aid(-900304277), 14);
                        searchTypes = dictionary;
                    }
                    int searchtype;
                    if (searchTypes.TryGetValue(text, out searchtype))
                    {
                        switch (searchtype)
                        {
                            case 0:
                                result = dg.aid(-900304366) + HttpUtility.UrlEncode(s);
                                break;
                            case 1:
                                // Case 1 puts the same encoded value into two query parameters.
                                result = dg.aid(-900304376) + HttpUtility.UrlEncode(s) + dg.aid(-900313639) + HttpUtility.UrlEncode(s);
                                break;
                            case 2:
                                result = dg.aid(-900304190) + HttpUtility.UrlEncode(s) + dg.aid(-900304251) + HttpUtility.UrlEncode(s);
                                break;
                            case 3:
                                {
                                    string[] zaarray = null;
                                    // Case 3 expects a value with a backslash, sends the second
                                    // part and then the first as separate parameters, and throws
                                    // an uncaught exception when there is no backslash.
                                    zaarray = s.Split(new char[]
                                    {
                                        '\\'
                                    });
                                    result = dg.aid(-900304201) + HttpUtility.UrlEncode(zaarray[1]) + dg.aid(-900304211) + HttpUtility.UrlEncode(zaarray[0]);
                                    break;
                                }
                            case 4:
                                result = dg.aid(-900304366) + HttpUtility.UrlEncode(s);
                                break;
                            case 5:
                                result = dg.aid(-900304038) + HttpUtility.UrlEncode(s);
                                break;
                            case 6:
                                result = dg.aid(-900304366) + HttpUtility.UrlEncode(s);
                                break;
                            case 7:
                                result = dg.aid(-900304366) + HttpUtility.UrlEncode(s);
                                break;
                            case 8:
                                result = dg.aid(-900304366) + HttpUtility.UrlEncode(s);
                                break;
                            case 9:
                                result = dg.aid(-900304013) + HttpUtility.UrlEncode(s) + dg.aid(-900313655) + HttpUtility.UrlEncode(s);
                                break;
                            case 10:
                                result = dg.aid(-900304117) + HttpUtility.UrlEncode(s) + dg.aid(-900303930) + HttpUtility.UrlEncode(s);
                                break;
                            case 11:
                                result = dg.aid(-900304366) + HttpUtility.UrlEncode(s);
                                break;
                            case 12:
                                result = dg.aid(-900304366) + HttpUtility.UrlEncode(s);
                                break;
                            case 13:
                                result = dg.aid(-900304366) + HttpUtility.UrlEncode(s);
                                break;
                            case 14:
                                result = dg.aid(-900304366) + HttpUtility.UrlEncode(s);
                                break;
                        }
                    }
                }
            }
            else
            {
                result = dg.aid(-900303925) + q;
            }
            return General.PathPrefix() + result;
        }

        /// <summary>
        /// Checks the value against the first five keys of searchTypes and returns a matching icon
        /// string, or a default one when nothing matches. A null argument throws in ToString.
        /// </summary>
        public static string getEventIcon(object s)
        {
            string text;
            if ((text = s.ToString()) != null)
            {
                if (text == dg.aid(-900244109))
                {
                    return dg.aid(-900303903);
                }
                if (text == dg.aid(-900250532))
                {
                    return dg.aid(-900303971);
                }
                if (text == dg.aid(-900250556))
                {
                    return dg.aid(-900303945);
                }
                if (text == dg.aid(-900250548))
                {
                    return dg.aid(-900303955);
                }
                if (text == dg.aid(-900250508))
                {
                    return dg.aid(-900304825);
                }
            }
            return dg.aid(-900304783);
        }

        /// <summary>
        /// Removes one fixed substring from a source name.
        /// </summary>
        public static string FixSourcename(string s)
        {
            return Strings.Replace(s, dg.aid(-900304799), string.Empty);
        }

        /// <summary>
        /// Values above 1023 are divided by 1024 as a float and formatted with a fixed pattern and
        /// a larger-unit suffix. For example, 2048 gives 2 and 1536 gives 1.5 before the pattern is
        /// applied. Smaller values keep their digits and get a different suffix. Text that is not
        /// an int returns unchanged.
        /// </summary>
        public static string FormatMemory(string s)
        {
            string result;
            try
            {
                if (Convert.ToInt32(s) > 1023)
                {
                    result = (Convert.ToInt32(s) / 1024f).ToString(dg.aid(-900304872)) + dg.aid(-900304881);
                }
                else
                {
                    result = s + dg.aid(-900304843);
                }
            }
            catch
            {
                return s;
            }
            return result;
        }

        /// <summary>
        /// Checks the user-agent string against three markers in order, and the first match wins.
        /// Within that branch, the result depends on whether the browser type equals a fixed value.
        /// When none of the three match and a fourth marker is absent, the raw browser type is
        /// returned. A null user agent throws.
        /// </summary>
        public static string GetIEBrowserMode()
        {
            string browser = string.Empty;
            string userAgent = HttpContext.Current.Request.UserAgent;
            string brtype = HttpContext.Current.Request.Browser.Type;
            if (userAgent.Contains(dg.aid(-900304837)))
            {
                if (brtype == dg.aid(-900304855))
                {
                    browser = dg.aid(-900304674);
                }
                else
                {
                    browser = dg.aid(-900304646);
                }
            }
            else if (userAgent.Contains(dg.aid(-900304756)))
            {
                if (brtype == dg.aid(-900304710))
                {
                    browser = dg.aid(-900304736);
                }
                else
                {
                    browser = dg.aid(-900304525);
                }
            }
            else if (userAgent.Contains(dg.aid(-900304624)))
            {
                if (brtype == dg.aid(-900304710))
                {
                    browser = dg.aid(-900304626);
                }
                else
                {
                    browser = dg.aid(-900304431);
                }
            }
            else if (!userAgent.Contains(dg.aid(-900304386)))
            {
                // This branch is reached only when none of the earlier markers matched. When the
                // fourth marker is present, browser keeps its empty initial value.
                browser = brtype;
            }
            return browser;
        }
    }
}
