// Part of the SQL Server Compact stand-in: translates the T-SQL that the console sends into SQLite,
// outside string literals only, and maps SQL Server's declared column types to their CLR types.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Data.SqlServerCe
{
    static class TSql
    {
        static readonly Regex Literal = new Regex(@"'(?:[^']|'')*'", RegexOptions.Singleline);
        static readonly Regex Top = new Regex(@"^\s*SELECT\s+(DISTINCT\s+)?TOP\s*\(?\s*(\d+)\s*\)?", RegexOptions.IgnoreCase);
        static readonly Regex SelectList = new Regex(@"\bSELECT\s+(?:DISTINCT\s+)?(.*?)(?=\bFROM\b|$)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        static readonly Regex AliasItem = new Regex(@"^(\s*)\[?(\w+)\]?\s*=(?!=)\s*(.+?)(\s*)$", RegexOptions.Singleline);
        static readonly Regex Parameter = new Regex(@"@\w+");
        static readonly KeyValuePair<Regex, string>[] Rules =
        {
            Rule(@"\bWITH\s*\(\s*(NOLOCK|READUNCOMMITTED)\s*\)", ""),
            Rule(@"\[?\bdbo\]?\.", ""),
            Rule(@"\[([^\]]+)\]", "\"$1\""),
            Rule(@"\bGETDATE\s*\(\s*\)", "datetime('now','localtime')"),
            Rule(@"\bGETUTCDATE\s*\(\s*\)", "datetime('now')"),
            Rule(@"\bISNULL\s*\(", "IFNULL("),
            Rule(@"\bSCOPE_IDENTITY\s*\(\s*\)|@@IDENTITY\b", "last_insert_rowid()"),
            Rule(@"\bN$", ""),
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
            if (d.Contains("int")) return typeof(int);
            if (d.StartsWith("bit")) return typeof(bool);
            if (d.Contains("date") || d.Contains("time")) return typeof(DateTime);
            if (d.StartsWith("float") || d.StartsWith("real")) return typeof(double);
            if (d.StartsWith("decimal") || d.StartsWith("numeric") || d.Contains("money")) return typeof(decimal);
            if (d.Contains("binary") || d.StartsWith("image") || d.StartsWith("blob")) return typeof(byte[]);
            return typeof(string);
        }
    }
}
