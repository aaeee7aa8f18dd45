// Stand-in for SQL Server Compact 4.0's SqlCeCommand. It runs on SQLite through Mono.Data.Sqlite:
// - a command text that is a bare name, [name], dbo.name or EXEC[UTE] name ... runs the SQL stored
//   under that name in the table objects(name, sqlstatement); a bare name may be followed by its
//   arguments (name @a, 2, ASC) as T-SQL's first statement of a batch; a literal argument binds by
//   position to the parameter that comes at that place in the stored SQL;
//   a stored statement's parameter that gets no value is NULL, as a procedure parameter's default;
// - the T-SQL the console sends is translated (TSql.Translate); an UPDATE that sets a column twice is refused;
// - parameters bind by name, with or without '@', and unused ones are ignored;
// - results carry SQL Server's CLR types (int -> Int32, bit -> Boolean, datetime -> DateTime, COUNT(*) -> Int32).
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeCommand : DbCommand
    {
        static readonly Regex NamedStatement = new Regex(@"^\s*(exec(?:ute)?\s+)?(?:\[?dbo\]?\.)?\[?(\w+)\]?(?(1)(\s.*)?|(?:\s+(@?\w+(?:\s*,\s*@?\w+)*))?\s*;?\s*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        readonly SqlCeParameterCollection parameters = new SqlCeParameterCollection();

        public SqlCeCommand() { }
        public SqlCeCommand(string commandText) { CommandText = commandText; }
        public SqlCeCommand(string commandText, SqlCeConnection connection) { CommandText = commandText; Connection = connection; }

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        public new SqlCeConnection Connection { get; set; }
        protected override DbConnection DbConnection { get { return Connection; } set { Connection = (SqlCeConnection)value; } }
        protected override DbTransaction DbTransaction { get; set; }
        public new SqlCeParameterCollection Parameters { get { return parameters; } }
        protected override DbParameterCollection DbParameterCollection { get { return parameters; } }

        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() { return new SqlCeParameter(); }

        public override int ExecuteNonQuery()
        {
            using (SqliteCommand cmd = Build())
            {
                try { return cmd.ExecuteNonQuery(); }
                catch (SqliteException e) { throw new SqlCeException(e); }
            }
        }

        public override object ExecuteScalar()
        {
            DataTable dt = Materialize();
            return dt.Rows.Count == 0 ? null : dt.Rows[0][0];
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            if ((behavior & CommandBehavior.SchemaOnly) != 0)
            {
                using (SqliteCommand cmd = Build())
                {
                    cmd.CommandText = "EXPLAIN " + cmd.CommandText;
                    try { cmd.ExecuteNonQuery(); }
                    catch (SqliteException e) { throw new SqlCeException(e); }
                }
                return new DataTable().CreateDataReader();
            }
            return Materialize().CreateDataReader();
        }

        /// <summary>Runs the command and reads its first result set into a table with SQL Server's column types.</summary>
        DataTable Materialize()
        {
            var dt = new DataTable();
            using (SqliteCommand cmd = Build())
            {
                try
                {
                    using (SqliteDataReader r = cmd.ExecuteReader())
                    {
                        var declared = new Type[r.FieldCount];
                        for (int i = 0; i < r.FieldCount; i++)
                        {
                            string name = r.GetName(i), unique = name;
                            for (int n = 1; dt.Columns.Contains(unique); n++) unique = name + n;
                            dt.Columns.Add(unique, typeof(object));
                            declared[i] = TSql.ClrType(r.GetDataTypeName(i));
                        }
                        var rows = new List<object[]>();
                        while (r.Read())
                        {
                            var values = new object[r.FieldCount];
                            for (int i = 0; i < values.Length; i++)
                                values[i] = r.IsDBNull(i) ? DBNull.Value : r.GetValue(i);
                            rows.Add(values);
                        }
                        while (r.NextResult()) { }
                        for (int i = 0; i < declared.Length; i++)
                        {
                            Type t = declared[i] ?? Infer(rows, i);
                            dt.Columns[i].DataType = t;
                            foreach (object[] values in rows)
                                if (values[i] != DBNull.Value && values[i].GetType() != t)
                                    values[i] = t == typeof(DateTime) ? DateTime.Parse(values[i].ToString(), CultureInfo.InvariantCulture) : Convert.ChangeType(values[i], t, CultureInfo.InvariantCulture);
                        }
                        foreach (object[] values in rows) dt.Rows.Add(values);
                    }
                }
                catch (SqliteException e) { throw new SqlCeException(e); }
            }
            return dt;
        }

        /// <summary>An expression column has no declared type: whole numbers that fit become Int32, as SQL Server's int.</summary>
        static Type Infer(List<object[]> rows, int i)
        {
            Type t = null;
            foreach (object[] values in rows)
            {
                object v = values[i];
                if (v == DBNull.Value) continue;
                Type vt = v is long && (long)v >= int.MinValue && (long)v <= int.MaxValue ? typeof(int) : v.GetType();
                if (t == null || t == typeof(int) && vt == typeof(long)) t = vt;
                else if (t != vt && !(t == typeof(long) && vt == typeof(int))) return typeof(string);
            }
            return t ?? typeof(string);
        }

        /// <summary>Resolves a named statement, translates the T-SQL and binds the parameters its text uses.</summary>
        SqliteCommand Build()
        {
            string sql = CommandText, args = null;
            Match m = NamedStatement.Match(sql);
            if (m.Success)
            {
                using (var lookup = new SqliteCommand("SELECT sqlstatement FROM objects WHERE name = @name COLLATE NOCASE", Connection.Inner))
                {
                    lookup.Parameters.AddWithValue("@name", m.Groups[2].Value);
                    object stored;
                    try { stored = lookup.ExecuteScalar(); }
                    catch (SqliteException e) { throw new SqlCeException(e); }
                    if (stored != null) { sql = stored.ToString(); args = m.Groups[4].Value; }
                    else if (m.Groups[1].Success) throw new SqlCeException("The stored procedure " + m.Groups[2].Value + " does not exist.");
                }
            }
            sql = TSql.Conditional(sql, query =>
            {
                using (var test = new SqliteCommand(TSql.Translate(query, new List<string>()), Connection.Inner))
                    try { return test.ExecuteScalar() != null; }
                    catch (SqliteException e) { throw new SqlCeException(e); }
            });
            TSql.SetOnce(sql);
            var used = new List<string>();
            var cmd = new SqliteCommand(TSql.Identity(TSql.Translate(sql, used), Connection.Inner), Connection.Inner);
            foreach (string name in used)
            {
                int i = parameters.IndexOf(name);
                if (i >= 0) cmd.Parameters.AddWithValue(name, parameters[i].Value ?? DBNull.Value);
            }
            if (!string.IsNullOrEmpty(args))
            {
                string[] items = args.Split(',');
                for (int k = 0; k < items.Length && k < used.Count; k++)
                {
                    string a = items[k].Trim();
                    long n;
                    if (!a.StartsWith("@")) cmd.Parameters.AddWithValue(used[k], long.TryParse(a, out n) ? (object)n : a);
                }
            }
            if (args != null)
                foreach (string name in used)
                    if (!cmd.Parameters.Contains(name)) cmd.Parameters.AddWithValue(name, DBNull.Value);
            return cmd;
        }
    }
}
