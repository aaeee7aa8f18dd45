namespace GARTATRO
{
    public static partial class Sql
    {
        /// <summary>SQL of the database options page.</summary>
        public static readonly DatabaseStatements Database = new DatabaseStatements();

        public sealed class DatabaseStatements
        {
            /// <summary>The space a SQL Server database uses</summary>
            public readonly string Size = "EXEC sp_spaceused";

            /// <summary>The tables of the database, column TABLE_NAME</summary>
            public readonly string TableSize = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'TABLE'";

            /// <summary>Counting the rows of a table: RowCountStart + table name + RowCountEnd</summary>
            public readonly string RowCountStart = "SELECT COUNT(*) FROM [";
            public readonly string RowCountEnd = "]";
        }
    }
}
