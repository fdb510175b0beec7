// Stand-in for SqlCommand: translates the SQL Server batch it is given (see TSql) and runs its
// statements one by one on the connection's SQLite file; the last statement gives the result.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public sealed class SqlStandInCommand : DbCommand
    {
        // Only holds the parameters that callers add; never runs.
        private readonly SqliteCommand holder = new SqliteCommand();
        private SqlStandInConnection connection;
        private SqlStandInTransaction transaction;

        public override string CommandText { get; set; }

        public override int CommandTimeout { get; set; } = 30;

        public override CommandType CommandType { get; set; } = CommandType.Text;

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        protected override DbConnection DbConnection
        {
            get { return connection; }
            set { connection = (SqlStandInConnection)value; }
        }

        protected override DbParameterCollection DbParameterCollection { get { return holder.Parameters; } }

        protected override DbTransaction DbTransaction
        {
            get { return transaction; }
            set { transaction = (SqlStandInTransaction)value; }
        }

        public override void Cancel() { }

        public override void Prepare() { }

        protected override DbParameter CreateDbParameter() { return new SqliteParameter(); }

        public override int ExecuteNonQuery()
        {
            int total = 0;
            foreach (var statement in TSql.Translate(CommandText))
            {
                int count = Run(statement, c => c.ExecuteNonQuery());
                if (count > 0) total += count;
            }
            return total;
        }

        public override object ExecuteScalar()
        {
            using (var reader = ExecuteReader())
            {
                return reader.Read() ? reader.GetValue(0) : null;
            }
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            var statements = TSql.Translate(CommandText);
            if (statements.Count == 0) statements.Add("SELECT NULL WHERE 0");
            for (int i = 0; i < statements.Count - 1; i++)
            {
                Run(statements[i], c => c.ExecuteNonQuery());
            }
            return Run(statements[statements.Count - 1], c => c.ExecuteReader(behavior), false);
        }

        private T Run<T>(string statement, Func<SqliteCommand, T> execute, bool dispose = true)
        {
            if (connection == null) throw new InvalidOperationException("The command has no connection.");
            // BACKUP DATABASE @db TO DISK = @path WITH FORMAT: VACUUM INTO writes a copy of the file
            // (it writes no file that exists: FORMAT overwrites, so that one goes first).
            var backup = Regex.Match(statement, @"^BACKUP\s+DATABASE\s+\S+\s+TO\s+DISK\s*=\s*(@\w+)", RegexOptions.IgnoreCase);
            if (backup.Success)
            {
                File.Delete((string)Value(backup.Groups[1].Value));
                statement = "VACUUM INTO " + backup.Groups[1].Value;
            }
            // RESTORE DATABASE @db FROM DISK = @path: the copy's rows replace those of every table.
            var restore = Regex.Match(statement, @"^RESTORE\s+DATABASE\s+\S+\s+FROM\s+DISK\s*=\s*(@\w+)", RegexOptions.IgnoreCase);
            if (restore.Success)
            {
                Restore(restore.Groups[1].Value);
                return default(T);
            }
            // x + @p where @p holds text (LINQ to SQL's "a" + x, its constants passed as
            // parameters): T-SQL's + joins strings, SQLite's || does.
            statement = Regex.Replace(statement, @"(@\w+)\s*\+|\+\s*(@\w+)", m => IsText(m.Groups[1].Value + m.Groups[2].Value) ? m.Value.Replace("+", "||") : m.Value);
            var command = connection.Inner.CreateCommand();
            command.CommandText = statement;
            command.CommandTimeout = CommandTimeout;
            command.Transaction = transaction == null ? null : transaction.Inner;
            foreach (Match name in Regex.Matches(statement, @"@\w+"))
            {
                if (command.Parameters.Contains(name.Value)) continue;
                command.Parameters.Add(new SqliteParameter(name.Value, Value(name.Value)));
            }
            try
            {
                return execute(command);
            }
            finally
            {
                if (dispose) command.Dispose();
            }
        }

        private bool IsText(string name)
        {
            foreach (SqliteParameter parameter in holder.Parameters)
                if (parameter.ParameterName.TrimStart('@') == name.TrimStart('@')) return parameter.Value is string;
            return false;
        }

        private object Value(string name)
        {
            foreach (SqliteParameter parameter in holder.Parameters)
            {
                if (parameter.ParameterName.TrimStart('@') != name.TrimStart('@')) continue;
                var value = parameter.Value ?? DBNull.Value;
                // datetime: one text form, without time zone, for stored values and parameters
                // alike, so that they compare and sort as SQL Server's datetime values do.
                if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture);
                return value;
            }
            throw new ArgumentException("Must declare the scalar variable \"" + name + "\".");
        }

        private void Restore(string pathParameter)
        {
            Run("ATTACH DATABASE " + pathParameter + " AS backup", c => c.ExecuteNonQuery());
            try
            {
                var tables = new List<string>();
                Run("SELECT name FROM backup.sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite%'", c =>
                {
                    using (var reader = c.ExecuteReader())
                        while (reader.Read()) tables.Add(reader.GetString(0));
                    return 0;
                });
                using (var local = connection.Inner.BeginTransaction())
                {
                    Run("PRAGMA defer_foreign_keys = ON", c => c.ExecuteNonQuery());
                    foreach (var table in tables) Run("DELETE FROM main.[" + table + "]", c => c.ExecuteNonQuery());
                    foreach (var table in tables) Run("INSERT INTO main.[" + table + "] SELECT * FROM backup.[" + table + "]", c => c.ExecuteNonQuery());
                    local.Commit();
                }
            }
            finally
            {
                Run("DETACH DATABASE backup", c => c.ExecuteNonQuery());
            }
        }
    }
}
