// Stands in for the SQL generation of a published Entity Framework 6 PostgreSQL provider (none is served):
// turns EF command trees into PostgreSQL. Every relational node becomes a sub-select whose columns are named
// by their path in the node's (flattened) row type; identifiers are quoted and every value is a parameter.
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;
using System.Text;
using Npgsql;

namespace MPPA.Stubs.EntityFrameworkPostgreSql
{
    internal class SqlGenerator : DbExpressionVisitor<string>
    {
        class Scope { public string Alias; public List<string> Cols; }

        readonly NpgsqlCommand command;
        Dictionary<string, Scope> scopes = new Dictionary<string, Scope>();
        List<string> lastCols;
        int aliasCount;

        public SqlGenerator(NpgsqlCommand command) { this.command = command; }

        public string Generate(DbCommandTree tree)
        {
            var query = tree as DbQueryCommandTree;
            if (query != null)
            {
                List<string> cols;
                var rel = Rel(query.Query, out cols);
                if (rel.StartsWith("(SELECT ")) return rel.Substring(1, rel.Length - 2);
                return "SELECT " + string.Join(", ", cols.Select(c => Q(Col(c)))) + " FROM " + rel;
            }
            var insert = tree as DbInsertCommandTree;
            if (insert != null)
            {
                var sql = "INSERT INTO " + Target(insert.Target);
                if (insert.SetClauses.Count == 0) sql += " DEFAULT VALUES";
                else sql += " (" + string.Join(", ", insert.SetClauses.Cast<DbSetClause>().Select(s => Q(((DbPropertyExpression)s.Property).Property.Name)))
                    + ") VALUES (" + string.Join(", ", insert.SetClauses.Cast<DbSetClause>().Select(s => s.Value.Accept(this))) + ")";
                return sql + Returning(insert.Returning);
            }
            var update = tree as DbUpdateCommandTree;
            if (update != null)
            {
                var sql = "UPDATE " + Target(update.Target) + " SET ";
                if (update.SetClauses.Count == 0)
                {
                    var first = Q(((EntityType)update.Target.VariableType.EdmType).Properties[0].Name);
                    sql += first + " = " + first;
                }
                else sql += string.Join(", ", update.SetClauses.Cast<DbSetClause>().Select(s => Q(((DbPropertyExpression)s.Property).Property.Name) + " = " + s.Value.Accept(this)));
                return sql + " WHERE " + update.Predicate.Accept(this) + Returning(update.Returning);
            }
            var delete = tree as DbDeleteCommandTree;
            if (delete != null) return "DELETE FROM " + Target(delete.Target) + " WHERE " + delete.Predicate.Accept(this);
            throw new NotSupportedException("Command tree " + tree.GetType().Name);
        }

        string Target(DbExpressionBinding target)
        {
            return Input(target);
        }

        string Returning(DbExpression returning)
        {
            if (returning == null) return "";
            return " RETURNING " + string.Join(", ", Flatten(returning, "").Select(c => c.Value + " AS " + Q(Col(c.Key))));
        }

        // ---- names and scopes ----

        static string Q(string name) { return "\"" + name.Replace("\"", "\"\"") + "\""; }

        static string Path(string prefix, string name) { return prefix == "" ? name : name == "" ? prefix : prefix + "." + name; }

        // PostgreSQL cuts identifiers at 63 bytes: long paths get a short name that is still unique.
        static string Col(string path)
        {
            if (path == "") return "value";
            if (Encoding.UTF8.GetByteCount(path) <= 63) return path;
            uint h = 2166136261;
            foreach (var ch in path) h = (h ^ ch) * 16777619;
            return path.Substring(0, 40) + "~" + h.ToString("x8");
        }

        string NewAlias() { return "_t" + (++aliasCount); }

        void Bind(string variable, string alias, List<string> cols)
        {
            scopes[variable] = new Scope { Alias = alias, Cols = cols };
        }

        // A relational expression as a FROM item ("schema"."table" or (SELECT ...)), with its column paths.
        // Variables bound inside it are seen only there; the outer ones stay visible (correlation).
        string Rel(DbExpression e, out List<string> cols)
        {
            var outer = scopes;
            scopes = new Dictionary<string, Scope>(outer);
            lastCols = null;
            var sql = e.Accept(this);
            scopes = outer;
            if (lastCols == null) throw new NotSupportedException("Not a relational expression: " + e.ExpressionKind);
            cols = lastCols;
            return sql;
        }

        // Binds the variable (left bound: the caller's scope owns it) and gives "<from item> AS alias".
        string Input(DbExpressionBinding b) { return Input(b.Expression, b.VariableName); }

        string Input(DbExpression e, string variable)
        {
            List<string> cols;
            var rel = Rel(e, out cols);
            Bind(variable, variable, cols);
            return rel + " AS " + Q(variable);
        }

        string Result(string sql, List<string> cols)
        {
            lastCols = cols;
            return "(" + sql + ")";
        }

        // ---- flattening of row-typed values into columns ----

        List<KeyValuePair<string, string>> Flatten(DbExpression e, string prefix)
        {
            var list = new List<KeyValuePair<string, string>>();
            if (e.ResultType.EdmType is PrimitiveType)
            {
                list.Add(new KeyValuePair<string, string>(prefix, e.Accept(this)));
                return list;
            }
            var n = e as DbNewInstanceExpression;
            if (n != null && e.ResultType.EdmType is StructuralType)
            {
                var members = ((StructuralType)e.ResultType.EdmType).Members;
                for (int i = 0; i < n.Arguments.Count; i++) list.AddRange(Flatten(n.Arguments[i], Path(prefix, members[i].Name)));
                return list;
            }
            Scope scope;
            var path = Reference(e, out scope);
            foreach (var c in scope.Cols)
                if (path == "" || c == path || c.StartsWith(path + "."))
                    list.Add(new KeyValuePair<string, string>(Path(prefix, c.Substring(path.Length).TrimStart('.')), Q(scope.Alias) + "." + Q(Col(c))));
            return list;
        }

        string Reference(DbExpression e, out Scope scope)
        {
            var names = new List<string>();
            while (e is DbPropertyExpression)
            {
                names.Insert(0, ((DbPropertyExpression)e).Property.Name);
                e = ((DbPropertyExpression)e).Instance;
            }
            var v = e as DbVariableReferenceExpression;
            if (v == null || !scopes.TryGetValue(v.VariableName, out scope)) throw new NotSupportedException("Unsupported reference " + e.ExpressionKind);
            return string.Join(".", names);
        }

        // ---- types ----

        static string StoreType(TypeUsage type)
        {
            var p = type.EdmType as PrimitiveType;
            if (p == null) throw new NotSupportedException("Type " + type.EdmType.Name);
            switch (p.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Guid: return "uuid";
                case PrimitiveTypeKind.Boolean: return "bool";
                case PrimitiveTypeKind.Byte:
                case PrimitiveTypeKind.SByte:
                case PrimitiveTypeKind.Int16: return "int2";
                case PrimitiveTypeKind.Int32: return "int4";
                case PrimitiveTypeKind.Int64: return "int8";
                case PrimitiveTypeKind.Decimal: return "numeric";
                case PrimitiveTypeKind.Single: return "float4";
                case PrimitiveTypeKind.Double: return "float8";
                case PrimitiveTypeKind.String: return "text";
                case PrimitiveTypeKind.DateTime: return p.Name == "date" ? "date" : "timestamp";
                case PrimitiveTypeKind.Time: return "time";
                case PrimitiveTypeKind.DateTimeOffset: return "timestamptz";
                case PrimitiveTypeKind.Binary: return "bytea";
            }
            throw new NotSupportedException("Type " + p.PrimitiveTypeKind);
        }

        static bool IsKind(DbExpression e, PrimitiveTypeKind kind)
        {
            var p = e.ResultType.EdmType as PrimitiveType;
            return p != null && p.PrimitiveTypeKind == kind;
        }

        // ---- relational expressions ----

        public override string Visit(DbScanExpression e)
        {
            lastCols = e.Target.ElementType.Members.Select(m => m.Name).ToList();
            if (e.Target.DefiningQuery != null) return "(" + e.Target.DefiningQuery + ")";
            return Q(e.Target.Schema ?? e.Target.EntityContainer.Name) + "." + Q(e.Target.Table ?? e.Target.Name);
        }

        public override string Visit(DbFilterExpression e)
        {
            var from = Input(e.Input);
            var cols = scopes[e.Input.VariableName].Cols;
            return Result("SELECT * FROM " + from + " WHERE " + e.Predicate.Accept(this), cols);
        }

        public override string Visit(DbProjectExpression e)
        {
            string from, suffix, alias;
            List<string> cols;
            if (!Ordered(e.Input.Expression, out from, out suffix, out alias, out cols))
            {
                from = Input(e.Input);
                suffix = "";
            }
            else Bind(e.Input.VariableName, alias, cols);
            var columns = Flatten(e.Projection, "");
            return Result("SELECT " + string.Join(", ", columns.Select(c => c.Value + " AS " + Q(Col(c.Key)))) + " FROM " + from + suffix, columns.Select(c => c.Key).ToList());
        }

        // Sort, Skip and Limit: parts that a projection over them can take into its own statement, so that the order holds.
        bool Ordered(DbExpression e, out string from, out string suffix, out string alias, out List<string> cols)
        {
            from = suffix = alias = null;
            cols = null;
            var sort = e as DbSortExpression;
            var skip = e as DbSkipExpression;
            var limit = e as DbLimitExpression;
            if (sort != null || skip != null)
            {
                var input = sort != null ? sort.Input : skip.Input;
                from = Input(input);
                alias = input.VariableName;
                cols = scopes[input.VariableName].Cols;
                suffix = " ORDER BY " + OrderBy(sort != null ? sort.SortOrder : skip.SortOrder);
                if (skip != null) suffix += " OFFSET " + skip.Count.Accept(this);
                return true;
            }
            if (limit == null) return false;
            if (!Ordered(limit.Argument, out from, out suffix, out alias, out cols))
            {
                alias = NewAlias();
                from = Rel(limit.Argument, out cols) + " AS " + Q(alias);
                suffix = "";
            }
            var count = limit.Limit.Accept(this);
            suffix += limit.WithTies && suffix.Contains(" ORDER BY ") ? " FETCH FIRST (" + count + ") ROWS WITH TIES" : " LIMIT " + count;
            return true;
        }

        string OrderBy(IList<DbSortClause> keys)
        {
            return string.Join(", ", keys.Select(k => k.Expression.Accept(this) + (k.Ascending ? " ASC NULLS FIRST" : " DESC NULLS LAST")));
        }

        string OrderedSelect(DbExpression e)
        {
            string from, suffix, alias;
            List<string> cols;
            Ordered(e, out from, out suffix, out alias, out cols);
            return Result("SELECT * FROM " + from + suffix, cols);
        }

        public override string Visit(DbSortExpression e) { return OrderedSelect(e); }
        public override string Visit(DbSkipExpression e) { return OrderedSelect(e); }
        public override string Visit(DbLimitExpression e) { return OrderedSelect(e); }

        public override string Visit(DbDistinctExpression e)
        {
            List<string> cols;
            var rel = Rel(e.Argument, out cols);
            return Result("SELECT DISTINCT * FROM " + rel + " AS " + Q(NewAlias()), cols);
        }

        public override string Visit(DbGroupByExpression e)
        {
            var from = Input(e.Input.Expression, e.Input.VariableName);
            Bind(e.Input.GroupVariableName, e.Input.VariableName, scopes[e.Input.VariableName].Cols);
            var names = ((RowType)((CollectionType)e.ResultType.EdmType).TypeUsage.EdmType).Properties.Select(p => p.Name).ToList();
            var items = new List<string>();
            for (int i = 0; i < e.Keys.Count; i++) items.Add(e.Keys[i].Accept(this) + " AS " + Q(Col(names[i])));
            for (int i = 0; i < e.Aggregates.Count; i++)
            {
                var a = e.Aggregates[i] as DbFunctionAggregate;
                // Only function aggregates are handled: a group aggregate, which stands for the
                // whole partition, throws. Each aggregate reads only its first argument.
                if (a == null) throw new NotSupportedException("Group aggregate");
                items.Add(Aggregate(a.Function.Name, a.Distinct, a.Arguments[0].Accept(this), a.ResultType) + " AS " + Q(Col(names[e.Keys.Count + i])));
            }
            var sql = "SELECT " + string.Join(", ", items) + " FROM " + from;
            if (e.Keys.Count > 0) sql += " GROUP BY " + string.Join(", ", Enumerable.Range(1, e.Keys.Count));
            return Result(sql, names);
        }

        static readonly Dictionary<string, string> Aggregates = new Dictionary<string, string>
        {
            { "Count", "COUNT" }, { "BigCount", "COUNT" }, { "Sum", "SUM" }, { "Avg", "AVG" }, { "Min", "MIN" }, { "Max", "MAX" },
            { "StDev", "stddev_samp" }, { "StDevP", "stddev_pop" }, { "Var", "var_samp" }, { "VarP", "var_pop" },
        };

        static string Aggregate(string function, bool distinct, string argument, TypeUsage type)
        {
            return "CAST(" + Aggregates[function] + "(" + (distinct ? "DISTINCT " : "") + argument + ") AS " + StoreType(type) + ")";
        }

        public override string Visit(DbJoinExpression e)
        {
            var kind = e.ExpressionKind == DbExpressionKind.InnerJoin ? " JOIN " : e.ExpressionKind == DbExpressionKind.LeftOuterJoin ? " LEFT JOIN " : " FULL JOIN ";
            var from = Input(e.Left) + kind + Input(e.Right) + " ON " + e.JoinCondition.Accept(this);
            return Joined(from, e.Left, e.Right);
        }

        public override string Visit(DbCrossJoinExpression e)
        {
            return Joined(string.Join(" CROSS JOIN ", e.Inputs.Select(Input).ToList()), e.Inputs.ToArray());
        }

        public override string Visit(DbApplyExpression e)
        {
            var from = Input(e.Input) + (e.ExpressionKind == DbExpressionKind.CrossApply ? " CROSS JOIN LATERAL " : " LEFT JOIN LATERAL ") + Input(e.Apply)
                + (e.ExpressionKind == DbExpressionKind.CrossApply ? "" : " ON TRUE");
            return Joined(from, e.Input, e.Apply);
        }

        string Joined(string from, params DbExpressionBinding[] inputs)
        {
            var items = new List<string>();
            var cols = new List<string>();
            foreach (var b in inputs)
                foreach (var c in scopes[b.VariableName].Cols)
                {
                    var path = Path(b.VariableName, c);
                    items.Add(Q(b.VariableName) + "." + Q(Col(c)) + " AS " + Q(Col(path)));
                    cols.Add(path);
                }
            return Result("SELECT " + string.Join(", ", items) + " FROM " + from, cols);
        }

        string SetOperation(DbBinaryExpression e, string op)
        {
            List<string> cols, right;
            var l = Rel(e.Left, out cols);
            var r = Rel(e.Right, out right);
            return Result("SELECT * FROM " + l + " AS " + Q(NewAlias()) + " " + op + " SELECT * FROM " + r + " AS " + Q(NewAlias()), cols);
        }

        public override string Visit(DbUnionAllExpression e) { return SetOperation(e, "UNION ALL"); }
        public override string Visit(DbExceptExpression e) { return SetOperation(e, "EXCEPT"); }
        public override string Visit(DbIntersectExpression e) { return SetOperation(e, "INTERSECT"); }

        public override string Visit(DbNewInstanceExpression e)
        {
            // A row constructor is accepted only as a collection of rows, written as a UNION ALL
            // of one-row SELECTs. A single row outside a projection throws, and so does an empty
            // collection.
            if (!(e.ResultType.EdmType is CollectionType)) throw new NotSupportedException("Row constructor outside a projection");
            List<string> cols = null;
            var rows = new List<string>();
            foreach (var a in e.Arguments)
            {
                var columns = Flatten(a, "");
                cols = columns.Select(c => c.Key).ToList();
                rows.Add("SELECT " + string.Join(", ", columns.Select(c => c.Value + " AS " + Q(Col(c.Key)))));
            }
            if (rows.Count == 0) throw new NotSupportedException("Empty collection");
            return Result(string.Join(" UNION ALL ", rows), cols);
        }

        // ---- relational expressions used as values ----

        public override string Visit(DbElementExpression e)
        {
            List<string> cols;
            var alias = NewAlias();
            var rel = Rel(e.Argument, out cols);
            lastCols = null;
            return "(SELECT " + Q(alias) + "." + Q(Col(cols[0])) + " FROM " + rel + " AS " + Q(alias) + " LIMIT 1)";
        }

        public override string Visit(DbIsEmptyExpression e)
        {
            List<string> cols;
            var rel = Rel(e.Argument, out cols);
            lastCols = null;
            return "(NOT EXISTS (SELECT 1 FROM " + rel + " AS " + Q(NewAlias()) + "))";
        }

        public override string Visit(DbQuantifierExpression e)
        {
            var from = Input(e.Input);
            var predicate = e.Predicate.Accept(this);
            lastCols = null;
            return e.ExpressionKind == DbExpressionKind.Any
                ? "(EXISTS (SELECT 1 FROM " + from + " WHERE " + predicate + "))"
                : "(NOT EXISTS (SELECT 1 FROM " + from + " WHERE NOT COALESCE(" + predicate + ", FALSE)))";
        }

        // ---- scalar expressions ----

        public override string Visit(DbExpression e) { throw new NotSupportedException("Expression " + e.ExpressionKind); }

        /// <summary>
        /// Each constant becomes a new parameter rather than a literal, as EF's SQL Server provider
        /// would write it. The name is c__ plus the count of parameters the command already holds,
        /// so the first three constants are c__0, c__1 and c__2. The tree's own parameters are
        /// added only after Generate returns, so the count here covers constants alone.
        /// </summary>
        public override string Visit(DbConstantExpression e)
        {
            var name = "c__" + command.Parameters.Count;
            command.Parameters.Add(PostgreSqlProviderServices.CreateParameter(name, e.ResultType, e.Value));
            return "@" + name;
        }

        public override string Visit(DbNullExpression e)
        {
            return e.ResultType.EdmType is PrimitiveType ? "CAST(NULL AS " + StoreType(e.ResultType) + ")" : "NULL";
        }

        public override string Visit(DbParameterReferenceExpression e) { return "@" + e.ParameterName; }

        public override string Visit(DbVariableReferenceExpression e)
        {
            Scope scope;
            Reference(e, out scope);
            return Q(scope.Alias) + "." + Q(Col(scope.Cols[0]));
        }

        public override string Visit(DbPropertyExpression e)
        {
            Scope scope;
            var path = Reference(e, out scope);
            return Q(scope.Alias) + "." + Q(Col(path));
        }

        static readonly Dictionary<DbExpressionKind, string> Operators = new Dictionary<DbExpressionKind, string>
        {
            { DbExpressionKind.Equals, " = " }, { DbExpressionKind.NotEquals, " <> " }, { DbExpressionKind.LessThan, " < " },
            { DbExpressionKind.LessThanOrEquals, " <= " }, { DbExpressionKind.GreaterThan, " > " }, { DbExpressionKind.GreaterThanOrEquals, " >= " },
            { DbExpressionKind.Plus, " + " }, { DbExpressionKind.Minus, " - " }, { DbExpressionKind.Multiply, " * " },
            { DbExpressionKind.Divide, " / " }, { DbExpressionKind.Modulo, " % " },
        };

        public override string Visit(DbComparisonExpression e)
        {
            return "(" + e.Left.Accept(this) + Operators[e.ExpressionKind] + e.Right.Accept(this) + ")";
        }

        public override string Visit(DbArithmeticExpression e)
        {
            if (e.ExpressionKind == DbExpressionKind.UnaryMinus) return "(-" + e.Arguments[0].Accept(this) + ")";
            return "(" + e.Arguments[0].Accept(this) + Operators[e.ExpressionKind] + e.Arguments[1].Accept(this) + ")";
        }

        public override string Visit(DbAndExpression e) { return "(" + e.Left.Accept(this) + " AND " + e.Right.Accept(this) + ")"; }
        public override string Visit(DbOrExpression e) { return "(" + e.Left.Accept(this) + " OR " + e.Right.Accept(this) + ")"; }
        public override string Visit(DbNotExpression e) { return "(NOT " + e.Argument.Accept(this) + ")"; }

        public override string Visit(DbIsNullExpression e)
        {
            if (e.Argument.ResultType.EdmType is PrimitiveType) return "(" + e.Argument.Accept(this) + " IS NULL)";
            return "(" + string.Join(" AND ", Flatten(e.Argument, "").Select(c => c.Value + " IS NULL")) + ")";
        }

        public override string Visit(DbLikeExpression e)
        {
            return "(" + e.Argument.Accept(this) + " LIKE " + e.Pattern.Accept(this)
                + " ESCAPE " + (e.Escape is DbNullExpression ? "''" : e.Escape.Accept(this)) + ")";
        }

        public override string Visit(DbInExpression e)
        {
            return "(" + e.Item.Accept(this) + " IN (" + string.Join(", ", e.List.Select(x => x.Accept(this))) + "))";
        }

        public override string Visit(DbCaseExpression e)
        {
            var sb = new StringBuilder("CASE");
            for (int i = 0; i < e.When.Count; i++) sb.Append(" WHEN " + e.When[i].Accept(this) + " THEN " + e.Then[i].Accept(this));
            return sb.Append(" ELSE " + e.Else.Accept(this) + " END").ToString();
        }

        public override string Visit(DbCastExpression e)
        {
            return "CAST(" + e.Argument.Accept(this) + " AS " + StoreType(e.ResultType) + ")";
        }

        public override string Visit(DbFunctionExpression e)
        {
            var args = e.Arguments.Select(a => a.ResultType.EdmType is CollectionType ? null : a.Accept(this)).ToList();
            var name = e.Function.Name;
            if (e.Function.NamespaceName != "Edm")
                return (e.Function.NiladicFunctionAttribute ? name : name + "(" + string.Join(", ", args) + ")");
            if (Aggregates.ContainsKey(name) && args.Count == 1 && args[0] == null)
            {
                List<string> cols;
                var alias = NewAlias();
                var rel = Rel(e.Arguments[0], out cols);
                lastCols = null;
                return "(SELECT " + Aggregate(name, false, Q(alias) + "." + Q(Col(cols[0])), e.ResultType) + " FROM " + rel + " AS " + Q(alias) + ")";
            }
            return Canonical(name, args, e);
        }

        static string Like(string value, string pattern, bool start, bool end)
        {
            return "(" + value + " LIKE " + (start ? "'%' || " : "") + "replace(replace(replace(" + pattern + ", '!', '!!'), '%', '!%'), '_', '!_')"
                + (end ? " || '%'" : "") + " ESCAPE '!')";
        }

        static string Part(string field, string value) { return "CAST(EXTRACT(" + field + " FROM " + value + ") AS int4)"; }

        static string Add(string value, string count, string unit)
        {
            return "(" + value + " + CAST(" + count + " AS float8) * INTERVAL '1 " + unit + "')";
        }

        static string Diff(string unit, string seconds, string a, string b)
        {
            return "CAST(EXTRACT(EPOCH FROM date_trunc('" + unit + "', " + b + ") - date_trunc('" + unit + "', " + a + ")) / " + seconds + " AS int4)";
        }

        string Canonical(string name, List<string> a, DbFunctionExpression e)
        {
            switch (name)
            {
                case "Concat": return "(" + a[0] + " || " + a[1] + ")";
                case "Contains": return Like(a[0], a[1], true, true);
                case "StartsWith": return Like(a[0], a[1], false, true);
                case "EndsWith": return Like(a[0], a[1], true, false);
                case "IndexOf": return "strpos(" + a[1] + ", " + a[0] + ")";
                case "Length": return "length(" + a[0] + ")";
                case "Substring": return "substr(" + a[0] + ", " + a[1] + ", " + a[2] + ")";
                case "ToLower": return "lower(" + a[0] + ")";
                case "ToUpper": return "upper(" + a[0] + ")";
                case "Trim": return "btrim(" + a[0] + ")";
                case "LTrim": return "ltrim(" + a[0] + ")";
                case "RTrim": return "rtrim(" + a[0] + ")";
                case "Replace": return "replace(" + a[0] + ", " + a[1] + ", " + a[2] + ")";
                case "Reverse": return "reverse(" + a[0] + ")";
                case "Left": return "left(" + a[0] + ", " + a[1] + ")";
                case "Right": return "right(" + a[0] + ", " + a[1] + ")";
                case "Year": case "Month": case "Day": case "Hour": case "Minute": return Part(name, a[0]);
                case "DayOfYear": return Part("DOY", a[0]);
                case "Second": return "CAST(floor(EXTRACT(SECOND FROM " + a[0] + ")) AS int4)";
                case "Millisecond": return "(CAST(floor(EXTRACT(MILLISECONDS FROM " + a[0] + ")) AS int4) % 1000)";
                case "TruncateTime": return IsKind(e, PrimitiveTypeKind.DateTimeOffset) ? "date_trunc('day', " + a[0] + ")" : "date_trunc('day', CAST(" + a[0] + " AS timestamp))";
                case "CurrentDateTime": return "LOCALTIMESTAMP";
                case "CurrentUtcDateTime": return "CAST(now() AT TIME ZONE 'UTC' AS timestamp)";
                case "CurrentDateTimeOffset": return "now()";
                case "CreateDateTime": return "make_timestamp(" + string.Join(", ", a.Take(5)) + ", CAST(" + a[5] + " AS float8))";
                case "AddYears": return Add(a[0], a[1], "year");
                case "AddMonths": return Add(a[0], a[1], "month");
                case "AddDays": return Add(a[0], a[1], "day");
                case "AddHours": return Add(a[0], a[1], "hour");
                case "AddMinutes": return Add(a[0], a[1], "minute");
                case "AddSeconds": return Add(a[0], a[1], "second");
                case "AddMilliseconds": return Add(a[0], a[1], "millisecond");
                case "AddMicroseconds": return Add(a[0], a[1], "microsecond");
                case "DiffYears": return "CAST(EXTRACT(YEAR FROM " + a[1] + ") - EXTRACT(YEAR FROM " + a[0] + ") AS int4)";
                case "DiffMonths": return "CAST((EXTRACT(YEAR FROM " + a[1] + ") - EXTRACT(YEAR FROM " + a[0] + ")) * 12 + EXTRACT(MONTH FROM " + a[1] + ") - EXTRACT(MONTH FROM " + a[0] + ") AS int4)";
                case "DiffDays": return "(CAST(" + a[1] + " AS date) - CAST(" + a[0] + " AS date))";
                case "DiffHours": return Diff("hour", "3600", a[0], a[1]);
                case "DiffMinutes": return Diff("minute", "60", a[0], a[1]);
                case "DiffSeconds": return Diff("second", "1", a[0], a[1]);
                case "DiffMilliseconds": return "CAST(floor(EXTRACT(EPOCH FROM " + a[1] + " - " + a[0] + ") * 1000) AS int4)";
                case "Abs": return "abs(" + a[0] + ")";
                case "Ceiling": return "ceil(" + a[0] + ")";
                case "Floor": return "floor(" + a[0] + ")";
                case "Power": return "power(" + a[0] + ", " + a[1] + ")";
                case "Round":
                case "Truncate":
                    var f = name == "Round" ? "round" : "trunc";
                    if (a.Count == 1) return f + "(" + a[0] + ")";
                    return "CAST(" + f + "(CAST(" + a[0] + " AS numeric), " + a[1] + ") AS " + StoreType(e.ResultType) + ")";
                case "NewGuid": return "gen_random_uuid()";
                case "BitwiseAnd": return "(" + a[0] + " & " + a[1] + ")";
                case "BitwiseOr": return "(" + a[0] + " | " + a[1] + ")";
                case "BitwiseXor": return "(" + a[0] + " # " + a[1] + ")";
                case "BitwiseNot": return "(~" + a[0] + ")";
            }
            // Any canonical function without a case above ends here. Among EF's canonical
            // functions, AddNanoseconds, DiffNanoseconds, DiffMicroseconds, CreateTime,
            // CreateDateTimeOffset, GetTotalOffsetMinutes and the spatial functions have no case.
            throw new NotSupportedException("Canonical function " + name);
        }

        // ---- not reached by the plan compiler's output ----

        public override string Visit(DbRefExpression e) { return Visit((DbExpression)e); }
        public override string Visit(DbDerefExpression e) { return Visit((DbExpression)e); }
        public override string Visit(DbRefKeyExpression e) { return Visit((DbExpression)e); }
        public override string Visit(DbEntityRefExpression e) { return Visit((DbExpression)e); }
        public override string Visit(DbRelationshipNavigationExpression e) { return Visit((DbExpression)e); }
        public override string Visit(DbTreatExpression e) { return Visit((DbExpression)e); }
        public override string Visit(DbIsOfExpression e) { return Visit((DbExpression)e); }
        public override string Visit(DbOfTypeExpression e) { return Visit((DbExpression)e); }
    }
}
