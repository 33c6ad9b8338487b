// Stand-in for Microsoft SQL Server, not the product: runs the T-SQL that UserAuthority sends
// (parsed by ScriptDom) on one SQLite file (Microsoft.Data.Sqlite), for the tests and the example.
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace UserAuthority.Stubs.SqlServer
{
    public enum Kind { Int, BigInt, Bit, DateTime, Float, NVarChar }

    public class ResultSet
    {
        public List<string> Names = new List<string>();
        public List<Kind> Kinds = new List<Kind>();
        public List<object[]> Rows = new List<object[]>();
    }

    /// <summary>What one statement gives back: rows (Set) and/or a row count (-1: none).</summary>
    public class StatementResult
    {
        public ResultSet Set;
        public long RowCount = -1;
        public ushort CurCmd;
    }

    public class SqlError : Exception
    {
        public int Number;
        public SqlError(int number, string message) : base(message) { Number = number; }
    }

    public class Engine
    {
        readonly SqliteConnection db;
        public readonly object Gate = new object();
        public object TransactionOwner;

        public Engine(string file)
        {
            db = new SqliteConnection("Data Source=" + file);
            db.Open();
            db.CreateFunction("getdate", () => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
            db.CreateFunction("right", (string s, long n) => s == null || s.Length <= n ? s : s.Substring(s.Length - (int)n));
            db.CreateFunction("sa_objid", (string name) => ObjectId(name));
            // Any name gives a non-negative hash of its last part, so object_id of a table that
            // does not exist is a number here, where SQL Server returns NULL.
            db.CreateFunction("object_id", (string name) => ObjectId(name.Split('.').Last().Trim('[', ']')));
            db.CreateFunction("single_row", (long count, object value) =>
            {
                if (count > 1) { throw new Exception("Subquery returned more than 1 value. This is not permitted when the subquery follows =, !=, <, <= , >, >= or when the subquery is used as an expression."); }
                return value;
            });
            // These views list only tables, each with xtype 'U'. SQL Server's sysobjects also
            // holds views, procedures and constraints, so a lookup for one of those finds nothing
            // here.
            NonQuery(@"CREATE VIEW IF NOT EXISTS sysobjects AS
  SELECT sa_objid(name) AS id, name COLLATE NOCASE AS name, 'U' AS xtype FROM sqlite_master WHERE type = 'table';
CREATE VIEW IF NOT EXISTS syscolumns AS
  SELECT sa_objid(m.name) AS id, p.name COLLATE NOCASE AS name FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type = 'table';");
        }

        static long ObjectId(string name)
        {
            uint h = 2166136261;
            foreach (char c in name.ToLowerInvariant()) { h = (h ^ c) * 16777619; }
            return h & 0x7FFFFFFF;
        }

        long NonQuery(string sql)
        {
            using (var cmd = new SqliteCommand(sql, db)) { return cmd.ExecuteNonQuery(); }
        }

        public void Begin() { lock (Gate) { if (AutoCommit()) NonQuery("BEGIN"); } }
        public void Commit() { lock (Gate) { if (!AutoCommit()) NonQuery("COMMIT"); TransactionOwner = null; } }
        public void Rollback() { lock (Gate) { if (!AutoCommit()) NonQuery("ROLLBACK"); TransactionOwner = null; } }
        bool AutoCommit() { return SQLitePCL.raw.sqlite3_get_autocommit(db.Handle) != 0; }

        /// <summary>Runs a T-SQL batch; each statement's result is added to results, the first error is thrown.</summary>
        public void Execute(string sql, List<StatementResult> results)
        {
            lock (Gate)
            {
                IList<ParseError> errors;
                var script = (TSqlScript)new TSql160Parser(true).Parse(new StringReader(sql), out errors);
                if (errors.Count > 0)
                {
                    throw new SqlError(102, "Incorrect syntax near line " + errors[0].Line + ": " + errors[0].Message);
                }
                foreach (TSqlBatch batch in script.Batches)
                {
                    foreach (TSqlStatement st in batch.Statements) { Run(st, results); }
                }
            }
        }

        void Run(TSqlStatement st, List<StatementResult> results)
        {
            try
            {
                if (st is IfStatement ifs)
                {
                    var then = Scalar("SELECT CASE WHEN " + Translate(ifs.Predicate) + " THEN 1 ELSE 0 END") == 1 ? ifs.ThenStatement : ifs.ElseStatement;
                    if (then != null) { Run(then, results); }
                }
                else if (st is BeginEndBlockStatement block)
                {
                    foreach (TSqlStatement inner in block.StatementList.Statements) { Run(inner, results); }
                }
                else if (st is CreateTableStatement ct)
                {
                    CreateTable(ct);
                }
                else if (st is AlterTableAddTableElementStatement at)
                {
                    foreach (var dc in at.Definition.TableConstraints.OfType<DefaultConstraintDefinition>())
                    {
                        AddDefault(at.SchemaObjectName.BaseIdentifier.Value, dc.Column.Value, Translate(dc.Expression));
                    }
                }
                else if (st is ExecuteStatement ex)
                {
                    // a column description: SQLite keeps none
                    if (!TokenText(ex, ex.FirstTokenIndex, ex.LastTokenIndex).ToLowerInvariant().Contains("sp_addextendedproperty"))
                    {
                        // Any other EXECUTE raises 2812 here, even when SQL Server would find and
                        // run the procedure.
                        throw new SqlError(2812, "Could not find stored procedure.");
                    }
                }
                else if (st is SelectStatement)
                {
                    results.Add(new StatementResult { Set = Query(Translate(st)), CurCmd = 0xC1 });
                    results[results.Count - 1].RowCount = results[results.Count - 1].Set.Rows.Count;
                }
                else if (st is InsertStatement || st is UpdateStatement || st is DeleteStatement)
                {
                    ushort cmd = (ushort)(st is InsertStatement ? 0xC3 : st is DeleteStatement ? 0xC4 : 0xC5);
                    results.Add(new StatementResult { RowCount = NonQuery(Translate(st)), CurCmd = cmd });
                }
                else
                {
                    // Statements of other kinds, such as DROP TABLE or DECLARE, raise 40000 here,
                    // though SQL Server runs them.
                    throw new SqlError(40000, "The SQL Server stand-in does not run " + st.GetType().Name + ".");
                }
            }
            catch (SqliteException e)
            {
                // Other SQLite failures, a duplicate key among them, become 50000; SQL Server
                // reports a primary key violation as 2627.
                throw new SqlError(e.Message.Contains("no such table") ? 208 : e.Message.Contains("no such column") ? 207 : e.Message.Contains("Subquery returned") ? 512 : 50000, e.Message);
            }
        }

        long Scalar(string sql)
        {
            using (var cmd = new SqliteCommand(sql, db)) { return System.Convert.ToInt64(cmd.ExecuteScalar()); }
        }

        void CreateTable(CreateTableStatement ct)
        {
            var lines = new List<string>();
            foreach (ColumnDefinition col in ct.Definition.ColumnDefinitions)
            {
                string name = col.ColumnIdentifier.Value;
                if (col.IdentityOptions != null)
                {
                    // An identity column becomes the SQLite row key. Seed and increment are
                    // ignored, so IDENTITY(100,5) still counts 1, 2, 3, and the column is made a
                    // primary key, which IDENTITY alone does not do on SQL Server.
                    lines.Add("  [" + name + "] INTEGER PRIMARY KEY AUTOINCREMENT");
                    continue;
                }
                string type = col.DataType.Name.BaseIdentifier.Value.ToLowerInvariant();
                var sqlType = col.DataType as SqlDataTypeReference;
                if (sqlType != null && sqlType.Parameters.Count > 0)
                {
                    type += "(" + string.Join(",", sqlType.Parameters.Select(p => p.Value)) + ")";
                }
                string line = "  [" + name + "] " + type + (type.Contains("char") || type.Contains("text") ? " COLLATE NOCASE" : "");
                if (col.Constraints.OfType<NullableConstraintDefinition>().Any(n => !n.Nullable)) { line += " NOT NULL"; }
                if (col.DefaultConstraint != null) { line += " DEFAULT " + Translate(col.DefaultConstraint.Expression); }
                lines.Add(line);
            }
            foreach (var pk in ct.Definition.TableConstraints.OfType<UniqueConstraintDefinition>())
            {
                var names = pk.Columns.Select(c => c.Column.MultiPartIdentifier.Identifiers.Last().Value).ToList();
                bool identity = ct.Definition.ColumnDefinitions.Any(c => c.IdentityOptions != null && names.Contains(c.ColumnIdentifier.Value));
                if (!identity)
                {
                    lines.Add("  " + (pk.IsPrimaryKey ? "PRIMARY KEY" : "UNIQUE") + " (" + string.Join(", ", names.Select(n => "[" + n + "]")) + ")");
                }
            }
            NonQuery("CREATE TABLE [" + ct.SchemaObjectName.BaseIdentifier.Value + "] (\n" + string.Join(",\n", lines) + "\n)");
        }

        /// <summary>SQLite cannot change a column's default: the table is made again with it.</summary>
        void AddDefault(string table, string column, string expression)
        {
            string sql;
            using (var cmd = new SqliteCommand("SELECT sql FROM sqlite_master WHERE type = 'table' AND name = $t COLLATE NOCASE", db))
            {
                cmd.Parameters.AddWithValue("$t", table);
                sql = (string)cmd.ExecuteScalar();
            }
            if (sql == null) { throw new SqlError(4902, "Cannot find the object \"" + table + "\"."); }
            sql = Regex.Replace(sql, @"(\n  \[" + Regex.Escape(column) + @"\] [^,\n]*)", "$1 DEFAULT " + expression, RegexOptions.IgnoreCase);
            string old = "[" + table + "__sa_old]";
            NonQuery("ALTER TABLE [" + table + "] RENAME TO " + old);
            NonQuery(sql);
            NonQuery("INSERT INTO [" + table + "] SELECT * FROM " + old + "; DROP TABLE " + old);
        }

        ResultSet Query(string sql)
        {
            var set = new ResultSet();
            var declared = new List<string>();
            using (var cmd = new SqliteCommand(sql, db))
            using (var reader = cmd.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    set.Names.Add(reader.GetName(i));
                    string type;
                    try { type = reader.GetDataTypeName(i).ToLowerInvariant(); } catch (InvalidOperationException) { type = ""; }
                    declared.Add(type);
                }
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    set.Rows.Add(row);
                }
            }
            for (int i = 0; i < set.Names.Count; i++)
            {
                Kind kind = KindOf(declared[i], set.Rows.Select(r => r[i]).Where(v => v != DBNull.Value).ToList());
                set.Kinds.Add(kind);
                foreach (var row in set.Rows) { row[i] = ToClr(row[i], kind); }
            }
            return set;
        }

        static Kind KindOf(string declared, List<object> values)
        {
            if (declared == "bit") return Kind.Bit;
            if (declared.Contains("date")) return Kind.DateTime;
            if (declared.Contains("char") || declared.Contains("text")) return Kind.NVarChar;
            if (declared == "int" || declared == "tinyint" || declared == "smallint") return Kind.Int;
            if (declared == "bigint") return Kind.BigInt;
            if (declared == "float" || declared == "real" || declared.StartsWith("decimal") || declared.StartsWith("numeric")) return Kind.Float;
            // an expression, or INTEGER: typed by its values
            if (values.Count > 0 && values.All(v => v is long)) return values.All(v => (long)v >= int.MinValue && (long)v <= int.MaxValue) ? Kind.Int : Kind.BigInt;
            if (values.Count > 0 && values.All(v => v is long || v is double)) return Kind.Float;
            // A column with no declared type and no non-null values, such as an expression over no
            // rows, becomes NVarChar, while SQL Server types it from the expression.
            return declared == "integer" && values.Count == 0 ? Kind.Int : Kind.NVarChar;
        }

        static object ToClr(object v, Kind kind)
        {
            if (v == DBNull.Value || v == null) return null;
            switch (kind)
            {
                case Kind.Bit: return v is string s ? (s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase)) : System.Convert.ToInt64(v) != 0;
                case Kind.Int: return System.Convert.ToInt32(v, CultureInfo.InvariantCulture);
                case Kind.BigInt: return System.Convert.ToInt64(v, CultureInfo.InvariantCulture);
                case Kind.Float: return System.Convert.ToDouble(v, CultureInfo.InvariantCulture);
                case Kind.DateTime: return DateTime.Parse(v.ToString(), CultureInfo.InvariantCulture);
                default: return v is double d ? d.ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(v, CultureInfo.InvariantCulture);
            }
        }

        #region T-SQL to SQLite

        /// <summary>The fragment's text for SQLite: names lose their database and dbo parts, N'' loses its N,
        /// TOP becomes LIMIT, and + between strings becomes ||.</summary>
        string Translate(TSqlFragment f)
        {
            var edits = new Dictionary<int, string>();
            var tokens = f.ScriptTokenStream;
            for (int i = f.FirstTokenIndex; i <= f.LastTokenIndex; i++)
            {
                var t = tokens[i];
                if (t.TokenType == TSqlTokenType.UnicodeStringLiteral)
                {
                    edits[i] = t.Text.Substring(1);
                }
                else if (IsName(t) && t.Text.Trim('[', ']').Equals("dbo", StringComparison.OrdinalIgnoreCase) && i < f.LastTokenIndex && tokens[i + 1].TokenType == TSqlTokenType.Dot)
                {
                    // drop the chain up to dbo: [db].[dbo]. or dbo.
                    edits[i] = edits[i + 1] = "";
                    if (i - 2 >= f.FirstTokenIndex && tokens[i - 1].TokenType == TSqlTokenType.Dot && IsName(tokens[i - 2]))
                    {
                        edits[i - 1] = edits[i - 2] = "";
                    }
                }
            }
            f.Accept(new Rewriter(this, edits));
            return TokenText(f, f.FirstTokenIndex, f.LastTokenIndex, edits);
        }

        static bool IsName(TSqlParserToken t)
        {
            return t.TokenType == TSqlTokenType.Identifier || t.TokenType == TSqlTokenType.QuotedIdentifier;
        }

        static string TokenText(TSqlFragment f, int first, int last, Dictionary<int, string> edits = null)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = first; i <= last; i++)
            {
                string text;
                sb.Append(edits != null && edits.TryGetValue(i, out text) ? text : f.ScriptTokenStream[i].Text);
            }
            return sb.ToString();
        }

        HashSet<string> StringColumns()
        {
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using (var cmd = new SqliteCommand("SELECT p.name, p.type FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type = 'table'", db))
            using (var r = cmd.ExecuteReader())
            {
                while (r.Read()) { if (r.GetString(1).ToLowerInvariant().Contains("char")) names.Add(r.GetString(0)); }
            }
            return names;
        }

        class Rewriter : TSqlFragmentVisitor
        {
            readonly Engine engine;
            readonly Dictionary<int, string> edits;
            HashSet<string> stringColumns;

            public Rewriter(Engine engine, Dictionary<int, string> edits) { this.engine = engine; this.edits = edits; }

            public override void ExplicitVisit(QuerySpecification q)
            {
                if (q.TopRowFilter != null)
                {
                    var top = q.TopRowFilter;
                    string limit = TokenText(top.Expression, top.Expression.FirstTokenIndex, top.Expression.LastTokenIndex);
                    for (int i = top.FirstTokenIndex; i <= top.LastTokenIndex; i++) { edits[i] = ""; }
                    int end = q.LastTokenIndex;
                    // PERCENT and WITH TIES are not read, so TOP (10) PERCENT keeps the first 10
                    // rows rather than a tenth of them.
                    edits[end] = TokenText(q, end, end, edits) + " LIMIT " + limit;
                }
                base.ExplicitVisit(q);
            }

            public override void ExplicitVisit(BinaryExpression b)
            {
                // Any string side turns + into concatenation, so 1 + '2' gives '12' here, where
                // SQL Server converts the string and gives 3.
                if (b.BinaryExpressionType == BinaryExpressionType.Add && (IsString(b.FirstExpression) || IsString(b.SecondExpression)))
                {
                    for (int i = b.FirstExpression.LastTokenIndex + 1; i < b.SecondExpression.FirstTokenIndex; i++)
                    {
                        if (b.ScriptTokenStream[i].TokenType == TSqlTokenType.Plus) { edits[i] = "||"; }
                    }
                }
                base.ExplicitVisit(b);
            }

            /// <summary>A compared subquery may give one row at most, as on SQL Server: single_row(its row count, its value).</summary>
            public override void ExplicitVisit(BooleanComparisonExpression b)
            {
                base.ExplicitVisit(b);
                foreach (var s in new[] { b.FirstExpression, b.SecondExpression }.OfType<ScalarSubquery>())
                {
                    string subquery = TokenText(s, s.FirstTokenIndex, s.LastTokenIndex, edits);
                    edits[s.FirstTokenIndex] = "single_row((SELECT count(*) FROM " + subquery + "), " + TokenText(s, s.FirstTokenIndex, s.FirstTokenIndex, edits);
                    edits[s.LastTokenIndex] = TokenText(s, s.LastTokenIndex, s.LastTokenIndex, edits) + ")";
                }
            }

            bool IsString(ScalarExpression e)
            {
                if (e is StringLiteral) return true;
                if (e is ParenthesisExpression p) return IsString(p.Expression);
                if (e is BinaryExpression b) return b.BinaryExpressionType == BinaryExpressionType.Add && (IsString(b.FirstExpression) || IsString(b.SecondExpression));
                if (e is CastCall c) return c.DataType.Name.BaseIdentifier.Value.ToLowerInvariant().Contains("char");
                if (e is FunctionCall f) return new[] { "right", "left", "substring", "upper", "lower", "ltrim", "rtrim", "replace" }.Contains(f.FunctionName.Value.ToLowerInvariant());
                if (e is ColumnReferenceExpression col && col.MultiPartIdentifier != null)
                {
                    stringColumns = stringColumns ?? engine.StringColumns();
                    return stringColumns.Contains(col.MultiPartIdentifier.Identifiers.Last().Value);
                }
                return false;
            }
        }

        #endregion
    }
}
