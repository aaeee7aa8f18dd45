/*
 * Serves a database options page. Depending on the data source named in the request, it either
 * reports table sizes or runs a posted SQL script. Row counts come from one scalar query per table
 * and are gathered into a dictionary ordered by count. Scripts are split on GO lines and run batch
 * by batch, writing one HTML status line per batch to the response.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;

namespace GARTATRO.CF
{
    public static class Databaseoptions
    {
        public static void Load(ref DataTable dsTableSpace, ref Dictionary<string, long> size)
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            // Two independent checks on the same request value. Size information is gathered only
            // for the SqlDb type: one size query on a cloud database, or per-table row counts
            // otherwise.
            if (context.Request[Akey.DataSourceSystem] == SqlDb.TypeUrl)
            {
                if ((Boolean)HttpContext.Current.Application[AppKey.isCloudDatabase])
                {
                    dsTableSpace = DB.ExecuteDataset(Sql.Database.Size);
                }
                else
                {
                    size = getSqlCompactinfo();
                }
            }
            if (context.Request[Akey.DataSourceSystem] == SqlDbCe.TypeUrl)
            {
                ExecuteSQL();
            }
        }
        /// <summary>
        /// The statement is the fixed start text, the table name and the fixed end text joined
        /// directly; -1 means the query returned no value.
        /// </summary>
        public static long GetRowCount(String tableName)
        {
            object count = DB.ExecuteScalar(Sql.Database.RowCountStart + tableName + Sql.Database.RowCountEnd);
            if (count != null)
            {
                return Convert.ToInt64(count);
            }
            return -1;
        }
        /// <summary>
        /// Runs one count query per table listed. A repeated table name would make Add throw, and
        /// tables that got -1 sort last.
        /// </summary>
        public static Dictionary<string, long> getSqlCompactinfo()
        {
            DataTable table = DB.ExecuteDataset(Sql.Database.TableSize);
            Dictionary<string, long> dict = new Dictionary<string, long>();
            long rows;
            foreach (DataRow r in table.Rows)
            {
                rows = GetRowCount(r[jKey.TABLE_NAME].ToString());
                dict.Add(r[jKey.TABLE_NAME].ToString(), rows);
            }

            // Rebuilt from the entries ordered by descending row count; for example, {a:5, b:20}
            // becomes b then a.
            dict = (from x in dict
                    orderby x.Value descending
                    select x).ToDictionary(x => x.Key, x => x.Value);
            
            return dict;
        }
        static void ExecuteSQL()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            string sqlstring = context.Request[Akey.SQLSTRING] ?? string.Empty;
            string strResult = ExecuteSQL(sqlstring);
            page.Response.Write(strResult);
        }
        /// <summary>
        /// Each line that is just GO, in any case and ignoring spaces, ends a batch, and the text
        /// gathered so far runs as one command. The appended final GO makes the last batch run:
        /// "A\nGO\nB" gives two commands and two status lines. A failed batch adds its error
        /// message and the remaining batches still run. A GO that arrives while no text is pending
        /// becomes part of the next batch.
        /// </summary>
        public static string ExecuteSQL(string sql)
        {
            string line = string.Empty;
            int commandCount = 0;
            string thisCommand = string.Empty;
            string strResult = string.Empty;

            sql = sql.Trim();
            sql += "\nGO";
            
            using (StringReader sqlReader = new StringReader(sql))
            {
                while ((line = sqlReader.ReadLine()) != null)
                {
                    if (line.ToUpperInvariant().Trim() == "GO" && thisCommand != string.Empty)
                    {
                        commandCount++;
                        try
                        {
                            DB.ExecuteNonQuery(thisCommand);
                            strResult = strResult + "Command success.<br>";
                        }
                        catch (Exception ex)
                        {
                            //Handle Exception
                            strResult = strResult + "Error in command: " + ex.Message + "<br>";
                            thisCommand = string.Empty;
                        }
                        thisCommand = string.Empty;
                    }
                    else
                    {
                        thisCommand += "\n" + line.Trim();
                    }
                }
            }
            return strResult;
        }
    }
}
