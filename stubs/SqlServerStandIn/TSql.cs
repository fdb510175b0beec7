// Part of the SQL Server stand-in: rewrites the T-SQL that reaches it (LINQ to SQL's Sql2008
// dialect, the product's own SQL, the schema script) into SQLite statements, one for each
// statement of the batch.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    internal static class TSql
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        private static readonly HashSet<string> StatementStarts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "INSERT", "UPDATE", "DELETE", "DECLARE", "CREATE", "DROP", "USE", "BACKUP", "RESTORE"
        };

        public static List<string> Translate(string batch)
        {
            var statements = new List<string>();
            // The cursor over sysprocesses that KILLs every session on the database before a
            // RESTORE: a SQLite file has no server sessions to end.
            if (Regex.IsMatch(batch ?? string.Empty, @"\bsysprocesses\b", Options)) return statements;
            foreach (var statement in Split(batch ?? string.Empty))
            {
                var text = Statement(statement.Trim());
                if (text.Length > 0) statements.Add(text);
            }
            return statements;
        }

        private static string Statement(string s)
        {
            // USE <database>: the connection has its one SQLite file.
            if (s.Length == 0 || Regex.IsMatch(s, @"^USE\b", Options)) return string.Empty;
            // [dbo].name: SQLite has no schemas.
            s = Regex.Replace(s, @"\[dbo\]\.|\bdbo\.", string.Empty, Options);
            // INSERT t (..) and DELETE t WHERE .. (INTO and FROM left out, as EF6 writes them):
            // SQLite needs INSERT INTO t and DELETE FROM t.
            s = Regex.Replace(s, @"^INSERT\s+(?!INTO\b)", "INSERT INTO ", Options);
            s = Regex.Replace(s, @"^DELETE\s+(?!FROM\b)", "DELETE FROM ", Options);
            // DECLARE @output TABLE(..) and SELECT .. FROM @output around an INSERT .. OUTPUT:
            // the INSERT's RETURNING (below) hands the generated columns back itself.
            if (Regex.IsMatch(s, @"^DECLARE\s+@\w+\s+TABLE\b|^SELECT\s[^@]*\sFROM\s+@\w+$", Options)) return string.Empty;
            // INSERT INTO t (..) OUTPUT INSERTED.[c] INTO @output VALUES (..):
            // INSERT INTO t (..) VALUES (..) RETURNING [c].
            var m = Regex.Match(s, @"^(INSERT\s+INTO\s.*?)\s+OUTPUT\s+(.*?)\s+INTO\s+@\w+\s+(.*)$", Options);
            if (m.Success)
            {
                s = m.Groups[1].Value + " " + m.Groups[3].Value + " RETURNING " + Regex.Replace(m.Groups[2].Value, @"\bINSERTED\.", string.Empty, Options);
            }
            // SELECT .. INTO #t FROM ..: CREATE TABLE #t AS SELECT .. FROM ..
            m = Regex.Match(s, @"^SELECT\s+(.*?)\s+INTO\s+(#\w+)\s+FROM\b(.*)$", Options);
            if (m.Success) s = "CREATE TABLE " + m.Groups[2].Value + " AS SELECT " + m.Groups[1].Value + " FROM" + m.Groups[3].Value;
            // #t (a temporary table): a table in SQLite's temp schema.
            s = Regex.Replace(s, @"(?<![\w\]'])#(\w+)", "temp.[$1]");
            // UPDATE t SET .. FROM t M, s S WHERE ..: SQLite names the updated table, with its
            // alias, before SET, and only the other tables after FROM.
            m = Regex.Match(s, @"^UPDATE\s+(\S+)\s+SET\s+(.*?)\s+FROM\s+\1\s+(\w+)\s*,\s*(.*)$", Options);
            if (m.Success) s = "UPDATE " + m.Groups[1].Value + " AS " + m.Groups[3].Value + " SET " + m.Groups[2].Value + " FROM " + m.Groups[4].Value;
            // @@ROWCOUNT: changes(), the rows that the last INSERT, UPDATE or DELETE touched.
            s = Regex.Replace(s, @"@@ROWCOUNT\b", "changes()", Options);
            // SCOPE_IDENTITY(): last_insert_rowid(), the key of the last inserted row.
            s = Regex.Replace(s, @"\bSCOPE_IDENTITY\s*\(\s*\)", "last_insert_rowid()", Options);
            // NEWID(): 16 random bytes, which Mono.Data.Sqlite reads back as a Guid.
            s = Regex.Replace(s, @"\bNEWID\s*\(\s*\)", "randomblob(16)", Options);
            s = Unicode(s);
            s = Convert(s);
            s = Apply(s);
            s = Top(s);
            if (Regex.IsMatch(s, @"^CREATE\s+TABLE\b", Options))
            {
                // NVARCHAR/NCHAR/NTEXT/VARCHAR.. columns: compared without case, as SQL Server's
                // usual collation does; (MAX) goes, SQLite text has no length limit.
                s = Regex.Replace(s, @"(?<!\[)\b(N?VARCHAR|N?CHAR|N?TEXT)\b(?:\s*\(\s*MAX\s*\)|(\s*\(\s*\d+\s*\)))?(?!\])", "$1$2 COLLATE NOCASE", Options);
                // INT IDENTITY(1,1): an INTEGER primary key is SQLite's auto-numbered rowid.
                s = Regex.Replace(s, @"\b(BIG)?INT\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)", "INTEGER", Options);
            }
            return s;
        }

        // OUTER/CROSS APPLY (SELECT TOP (1) .. FROM t AS [a] WHERE ..) AS [b] (a group's First()):
        // LEFT/INNER JOIN (SELECT .., [a].rowid FROM t AS [a]) AS [b] ON [b]'s rowid = the rowid of
        // (SELECT .. FROM t AS [a] WHERE .. LIMIT 1); SQLite has no APPLY or LATERAL.
        private static string Apply(string s)
        {
            Match m;
            while ((m = Regex.Match(s, @"\b(OUTER|CROSS)\s+APPLY\s*\(\s*SELECT\s+TOP\s*\(\s*1\s*\)\s+(.*?)\s+FROM\s+(\S+\s+AS\s+(\[\w+\]))", Options)).Success)
            {
                int end = ScopeEnd(s, m.Index + m.Length);
                var alias = Regex.Match(s.Substring(end + 1), @"^\s*AS\s+(\[\w+\])", Options);
                s = s.Substring(0, m.Index) + (m.Groups[1].Value.ToUpperInvariant() == "OUTER" ? "LEFT JOIN" : "JOIN")
                    + " (SELECT " + m.Groups[2].Value + ", " + m.Groups[4].Value + ".rowid AS [apply_rowid] FROM " + m.Groups[3].Value + ")" + alias.Value
                    + " ON " + alias.Groups[1].Value + ".[apply_rowid] = (SELECT " + m.Groups[4].Value + ".rowid FROM " + m.Groups[3].Value
                    + s.Substring(m.Index + m.Length, end - m.Index - m.Length) + " LIMIT 1)" + s.Substring(end + 1 + alias.Length);
            }
            return s;
        }

        // SELECT [DISTINCT] TOP (n) ..: SELECT [DISTINCT] .. LIMIT n, at the end of that SELECT.
        private static string Top(string s)
        {
            Match m;
            while ((m = Regex.Match(s, @"\bSELECT\s+(DISTINCT\s+)?TOP\s*\(([^()]*)\)\s*", Options)).Success)
            {
                int end = ScopeEnd(s, m.Index + m.Length);
                s = s.Substring(0, end) + " LIMIT " + m.Groups[2].Value + s.Substring(end);
                s = s.Substring(0, m.Index) + "SELECT " + m.Groups[1].Value + s.Substring(m.Index + m.Length);
            }
            return s;
        }

        // CONVERT(type, x): CAST(x AS INTEGER/REAL/TEXT) for number and text types; other types
        // (SQLite keeps any value in any column) leave x as it is.
        private static string Convert(string s)
        {
            Match m;
            while ((m = Regex.Match(s, @"\bCONVERT\s*\(\s*(\w+)(\s*\([^()]*\))?\s*,", Options)).Success)
            {
                int end = ScopeEnd(s, m.Index + m.Length);
                var value = s.Substring(m.Index + m.Length, end - m.Index - m.Length);
                var type = m.Groups[1].Value.ToUpperInvariant();
                var affinity = Regex.IsMatch(type, "INT$|^BIT$") ? "INTEGER"
                    : Regex.IsMatch(type, "^(FLOAT|REAL|DECIMAL|NUMERIC|MONEY)$") ? "REAL"
                    : Regex.IsMatch(type, "CHAR$|TEXT$") ? "TEXT" : null;
                s = s.Substring(0, m.Index) + (affinity == null ? "(" + value + ")" : "CAST(" + value + " AS " + affinity + ")") + s.Substring(end + 1);
            }
            return s;
        }

        // N'..' (a Unicode string literal, as EF6 writes its constants): '..'; SQLite text is Unicode.
        private static string Unicode(string s)
        {
            for (int i = 0; i < s.Length; i++)
            {
                if ((s[i] == 'N' || s[i] == 'n') && i + 1 < s.Length && s[i + 1] == '\'' && (i == 0 || !char.IsLetterOrDigit(s[i - 1]) && s[i - 1] != '_'))
                {
                    s = s.Remove(i, 1);
                }
                i = Skip(s, i);
            }
            return s;
        }

        // The index of the ")" that closes the scope that i is in, or the end of s.
        private static int ScopeEnd(string s, int i)
        {
            for (int depth = 0; i < s.Length; i++)
            {
                i = Skip(s, i);
                if (s[i] == '(') depth++;
                else if (s[i] == ')' && depth-- == 0) return i;
            }
            return s.Length;
        }

        // The statements of a batch: split on ";" and before each statement keyword outside
        // parentheses (T-SQL needs neither separator nor line break), with comments dropped.
        private static List<string> Split(string sql)
        {
            var statements = new List<string>();
            int depth = 0, start = 0;
            string previous = string.Empty;
            for (int i = 0; i < sql.Length; i++)
            {
                if (sql[i] == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    int end = sql.IndexOf('\n', i);
                    sql = sql.Remove(i, (end < 0 ? sql.Length : end) - i);
                    i--;
                    continue;
                }
                i = Skip(sql, i);
                char c = i < sql.Length ? sql[i] : ' ';
                if (c == '(') depth++;
                else if (c == ')') depth--;
                else if (c == ';' && depth == 0)
                {
                    statements.Add(sql.Substring(start, i - start));
                    start = i + 1;
                }
                else if (char.IsLetter(c) && (i == 0 || !char.IsLetterOrDigit(sql[i - 1]) && sql[i - 1] != '_' && sql[i - 1] != '@' && sql[i - 1] != '.'))
                {
                    var word = Regex.Match(sql.Substring(i), @"^\w+").Value;
                    if (depth == 0 && StatementStarts.Contains(word) && !Regex.IsMatch(previous, "^(UNION|ALL|EXCEPT|INTERSECT)$", Options)
                        && sql.Substring(start, i - start).Trim().Length > 0)
                    {
                        statements.Add(sql.Substring(start, i - start));
                        start = i;
                    }
                    if (depth == 0) previous = word;
                    i += word.Length - 1;
                }
            }
            statements.Add(sql.Substring(start));
            return statements;
        }

        // The index of the end of the quoted name or string literal that starts at i, else i.
        private static int Skip(string s, int i)
        {
            char close = s[i] == '[' ? ']' : s[i] == '\'' || s[i] == '"' ? s[i] : '\0';
            if (close == '\0') return i;
            int end = s.IndexOf(close, i + 1);
            return end < 0 ? s.Length - 1 : end;
        }
    }
}
