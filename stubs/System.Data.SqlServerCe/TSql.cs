// Part of the SQL Server Compact stand-in: translates the T-SQL that the console sends into SQLite,
// outside string literals only, and maps SQL Server's declared column types to their CLR types.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    static class TSql
    {
        static readonly Regex Literal = new Regex(@"'(?:[^']|'')*'", RegexOptions.Singleline);
        static readonly Regex Top = new Regex(@"^\s*SELECT\s+(DISTINCT\s+)?TOP\s*\(?\s*(\d+)\s*\)?", RegexOptions.IgnoreCase);
        static readonly Regex SelectList = new Regex(@"\bSELECT\s+(?:DISTINCT\s+)?(.*?)(?=\bFROM\b|$)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        static readonly Regex AliasItem = new Regex(@"^(\s*)\[?(\w+)\]?\s*=(?!=)\s*(.+?)(\s*)$", RegexOptions.Singleline);
        static readonly Regex Parameter = new Regex(@"@\w+");
        static readonly Regex PositionalInsert = new Regex(@"^\s*INSERT\s+INTO\s+""?(\w+)""?\s*(?=VALUES\b)", RegexOptions.IgnoreCase);
        static readonly Regex IfNotExists = new Regex(@"^\s*IF\s+NOT\s+EXISTS\s*\((.*?)\)\s*BEGIN\b(.*?)\bEND\b\s*;?", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        static readonly Regex SysColumns = new Regex(@"\bsys\.columns\s+WHERE\s+\[?name\]?\s*=\s*N?('[^']*')\s+AND\s+\[?object_id\]?\s*=\s*OBJECT_ID\s*\(\s*N?('[^']*')\s*\)", RegexOptions.IgnoreCase);
        static readonly Regex UpdateSet = new Regex(@"\bUPDATE\s+\S+\s+SET\s+(.*?)(?=\bWHERE\b|\bFROM\b|;|$)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        static readonly Regex Assigned = new Regex(@"(?:^|,)\s*\[?(\w+)\]?\s*=");
        /// <summary>
        /// The DATEDIFF rule counts whole elapsed minutes, truncated, while SQL Server counts the
        /// minute boundaries crossed. From 10:00:59 to 10:01:00, SQL Server gives 1 and this
        /// translation gives 0.
        /// </summary>
        static readonly KeyValuePair<Regex, string>[] Rules =
        {
            Rule(@"\bWITH\s*\(\s*(NOLOCK|READUNCOMMITTED)\s*\)", ""),
            Rule(@"\[?\bdbo\]?\.", ""),
            Rule(@"\[([^\]]+)\]", "\"$1\""),
            Rule(@"\bDATEDIFF\s*\(\s*(?:n|mi|minute)\s*,\s*([^,()]+?)\s*,\s*([^,()]+?(?:\(\s*\))?)\s*\)", "CAST((julianday($2) - julianday($1)) * 1440 AS INTEGER)"),
            Rule(@"\bGETDATE\s*\(\s*\)", "datetime('now','localtime')"),
            Rule(@"\bGETUTCDATE\s*\(\s*\)", "datetime('now')"),
            Rule(@"\bISNULL\s*\(", "IFNULL("),
            Rule(@"\bSCOPE_IDENTITY\s*\(\s*\)|@@IDENTITY\b", "last_insert_rowid()"),
            Rule(@"\bN$", ""),
            Rule(@"\bALTER\s+TABLE\s+(\w+)\s+ADD\s+(\w+)\s+INT\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)", "ALTER TABLE $1 ADD $2 int; UPDATE $1 SET $2 = rowid"),
            Rule(@"\bINFORMATION_SCHEMA\.TABLES\b", "(SELECT name AS TABLE_NAME, 'TABLE' AS TABLE_TYPE FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite%')"),
        };

        static KeyValuePair<Regex, string> Rule(string pattern, string replacement)
        {
            return new KeyValuePair<Regex, string>(new Regex(pattern, RegexOptions.IgnoreCase), replacement);
        }

        /// <summary>Translates sql and adds the parameter names it uses to parameters.</summary>
        public static string Translate(string sql, List<string> parameters)
        {
            string limit = null;
            Match top = Top.Match(sql);
            if (top.Success)
            {
                limit = top.Groups[2].Value;
                sql = "SELECT " + top.Groups[1].Value + sql.Substring(top.Length);
            }
            var result = new StringBuilder();
            int at = 0;
            foreach (Match m in Literal.Matches(sql + " ''"))
            {
                string code = sql.Substring(at, Math.Min(m.Index, sql.Length) - at);
                foreach (var rule in Rules) code = rule.Key.Replace(code, rule.Value);
                code = SelectList.Replace(code, s => s.Value.Substring(0, s.Groups[1].Index - s.Index) + Aliases(s.Groups[1].Value));
                foreach (Match p in Parameter.Matches(code))
                    if (!p.Value.Equals("@@IDENTITY", StringComparison.OrdinalIgnoreCase) && !parameters.Contains(p.Value)) parameters.Add(p.Value);
                result.Append(code);
                if (m.Index < sql.Length) result.Append(m.Value);
                at = Math.Min(m.Index + m.Length, sql.Length);
            }
            string text = result.ToString().TrimEnd().TrimEnd(';');
            return limit == null ? text : text + " LIMIT " + limit;
        }

        /// <summary>An INSERT without a column list leaves out the identity column, as SQL Server does: the other columns are named.</summary>
        public static string Identity(string sql, SqliteConnection connection)
        {
            Match m = PositionalInsert.Match(sql);
            if (!m.Success) return sql;
            var columns = new List<string>();
            bool identity = false;
            using (var info = new SqliteCommand("PRAGMA table_info(\"" + m.Groups[1].Value + "\")", connection))
            using (SqliteDataReader r = info.ExecuteReader())
                while (r.Read())
                {
                    if (Convert.ToInt32(r["pk"]) == 1 && string.Equals(r["type"].ToString(), "INTEGER", StringComparison.OrdinalIgnoreCase)) identity = true;
                    else columns.Add("\"" + r["name"] + "\"");
                }
            return identity ? sql.Substring(0, m.Length) + "(" + string.Join(",", columns) + ") " + sql.Substring(m.Length) : sql;
        }

        /// <summary>Refuses an UPDATE that sets one column twice, as SQL Server does.</summary>
        public static void SetOnce(string sql)
        {
            foreach (Match update in UpdateSet.Matches(Literal.Replace(sql, "''")))
            {
                var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (Match a in Assigned.Matches(update.Groups[1].Value))
                    if (!names.Add(a.Groups[1].Value)) throw new SqlCeException("The column name '" + a.Groups[1].Value + "' is specified more than once in the SET clause.");
            }
        }

        /// <summary>
        /// Resolves a batch that begins with IF NOT EXISTS (query) BEGIN ... END: the block's statements stay
        /// only when exists (given the query, sys.columns read as SQLite's pragma_table_info) answers false.
        /// </summary>
        public static string Conditional(string sql, Func<string, bool> exists)
        {
            Match m = IfNotExists.Match(sql);
            if (!m.Success) return sql;
            string query = SysColumns.Replace(m.Groups[1].Value, "pragma_table_info($2) WHERE name = $1 COLLATE NOCASE");
            return (exists(query) ? string.Empty : m.Groups[2].Value) + sql.Substring(m.Length);
        }

        /// <summary>Rewrites the select list items written as alias=expr into expr AS alias.</summary>
        static string Aliases(string list)
        {
            var items = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i <= list.Length; i++)
            {
                if (i == list.Length || list[i] == ',' && depth == 0)
                {
                    Match m = AliasItem.Match(list.Substring(start, i - start));
                    items.Add(m.Success ? m.Groups[1].Value + m.Groups[3].Value + " AS \"" + m.Groups[2].Value + "\"" + m.Groups[4].Value : list.Substring(start, i - start));
                    start = i + 1;
                }
                else if (list[i] == '(') depth++;
                else if (list[i] == ')') depth--;
            }
            return string.Join(",", items);
        }

        /// <summary>The CLR type SQL Server gives a column of the declared type; null when nothing is declared.</summary>
        public static Type ClrType(string declared)
        {
            string d = (declared ?? string.Empty).ToLowerInvariant();
            if (d.Length == 0) return null;
            if (d.StartsWith("bigint")) return typeof(long);
            // Every declared type containing int other than bigint maps to Int32, so tinyint and
            // smallint come back as Int32 here, where SQL Server gives Byte and Int16.
            if (d.Contains("int")) return typeof(int);
            if (d.StartsWith("bit")) return typeof(bool);
            if (d.Contains("date") || d.Contains("time")) return typeof(DateTime);
            // real maps to Double here, while SQL Server returns Single for a real column.
            if (d.StartsWith("float") || d.StartsWith("real")) return typeof(double);
            if (d.StartsWith("decimal") || d.StartsWith("numeric") || d.Contains("money")) return typeof(decimal);
            if (d.Contains("binary") || d.StartsWith("image") || d.StartsWith("blob")) return typeof(byte[]);
            return typeof(string);
        }
    }
}
