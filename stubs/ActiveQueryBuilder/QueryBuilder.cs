// Stand-in for the ActiveQueryBuilder library, which no registry serves: only the members the console
// calls. It draws no visual builder and reads no catalog: the builder holds the query's SQL text, reads
// the TOP clause of its SELECT and writes it back when the query is told that it changed.
using System;
using System.Data;
using System.Text.RegularExpressions;

namespace ActiveDatabaseSoftware.ActiveQueryBuilder
{
    public abstract class BaseSyntaxProvider { }
    public class MSSQLSyntaxProvider : BaseSyntaxProvider { }
    public class MSSQLCESyntaxProvider : BaseSyntaxProvider { }

    public abstract class BaseMetadataProvider
    {
        public IDbConnection Connection { get; set; }
    }
    public class MSSQLMetadataProvider : BaseMetadataProvider { }
    public class MSSQLCEMetadataProvider : BaseMetadataProvider { }

    /// <summary>An expression of the query, kept as its text.</summary>
    public class SQLExpression
    {
        public SQLExpression(string text) { Text = text; }
        public string Text { get; private set; }
        public override string ToString() { return Text; }
    }

    public class SQLContext
    {
        public SQLExpression ParseExpression(string text) { return new SQLExpression(text.Trim()); }
    }

    public class SQLSubQueryTopRows
    {
        public SQLSubQueryTopRows(SQLContext context) { }
        public SQLExpression Count { get; set; }
    }

    public class MSSQLSubQuerySelectExpressionExtender
    {
        public SQLSubQueryTopRows Top { get; set; }
    }

    /// <summary>A SELECT split into its head ("SELECT [DISTINCT] "), its TOP clause and the rest.</summary>
    public class SQLSubQuerySelectExpression
    {
        static readonly Regex Head = new Regex(@"^(\s*SELECT\s+(?:DISTINCT\s+)?)(?:TOP\s*(?:\(\s*(\d+)\s*\)|(\d+))\s+)?", RegexOptions.IgnoreCase);
        readonly MSSQLSubQuerySelectExpressionExtender extender = new MSSQLSubQuerySelectExpressionExtender();
        readonly string head, rest;

        internal SQLSubQuerySelectExpression(string sql, SQLContext context)
        {
            Match m = Head.Match(sql);
            if (!m.Success)
            {
                rest = sql;
                return;
            }
            head = m.Groups[1].Value;
            rest = sql.Substring(m.Length);
            if (m.Groups[2].Success || m.Groups[3].Success)
                extender.Top = new SQLSubQueryTopRows(context) { Count = context.ParseExpression(m.Groups[2].Value + m.Groups[3].Value) };
        }

        public object Extender { get { return extender; } }

        internal string Text
        {
            get
            {
                if (head == null) return rest;
                return head + (extender.Top != null && extender.Top.Count != null ? "TOP " + extender.Top.Count + " " : string.Empty) + rest;
            }
        }
    }

    public class UnionSubQuery
    {
        readonly QueryBuilder builder;
        internal UnionSubQuery(QueryBuilder builder) { this.builder = builder; }

        public SQLSubQuerySelectExpression QueryAST { get; internal set; }

        /// <summary>Writes the query back into the builder's SQL text and raises its SQLUpdated event.</summary>
        public void NotifySQLUpdated()
        {
            builder.SetText(QueryAST.Text);
            builder.OnSQLUpdated();
        }
    }

    public class SubQuery
    {
        internal SubQuery(UnionSubQuery union) { ActiveUnionSubquery = union; }
        public UnionSubQuery ActiveUnionSubquery { get; private set; }
    }

    public class SQLQuery
    {
        readonly QueryBuilder builder;
        internal SQLQuery(QueryBuilder builder) { this.builder = builder; }
        public string SQL { get { return builder.SQL; } }
    }

    public class QueryBuilder
    {
        readonly UnionSubQuery union;
        string sql = string.Empty;

        public QueryBuilder()
        {
            SQLContext = new SQLContext();
            union = new UnionSubQuery(this);
            ActiveSubQuery = new SubQuery(union);
            Query = new SQLQuery(this);
            SetText(string.Empty);
        }

        public BaseSyntaxProvider SyntaxProvider { get; set; }
        public BaseMetadataProvider MetadataProvider { get; set; }
        public SQLContext SQLContext { get; private set; }
        public SubQuery ActiveSubQuery { get; private set; }
        public SQLQuery Query { get; private set; }

        /// <summary>Raised when the query changes.</summary>
        public event EventHandler SQLUpdated;

        /// <summary>The query's SQL text.</summary>
        public string SQL
        {
            get { return sql; }
            set { SetText(value ?? string.Empty); }
        }

        internal void SetText(string text)
        {
            sql = text;
            union.QueryAST = new SQLSubQuerySelectExpression(text, SQLContext);
        }

        internal void OnSQLUpdated()
        {
            if (SQLUpdated != null) SQLUpdated(this, EventArgs.Empty);
        }

        /// <summary>Checks that the metadata provider's connection opens; no catalog is read.</summary>
        public void RefreshMetadata()
        {
            if (MetadataProvider == null || MetadataProvider.Connection == null) return;
            MetadataProvider.Connection.Open();
            MetadataProvider.Connection.Close();
        }
    }
}
