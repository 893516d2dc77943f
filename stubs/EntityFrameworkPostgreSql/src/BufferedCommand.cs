// Part of the EF6 PostgreSQL provider stand-in. PostgreSQL has no multiple active result sets, while the code
// runs queries inside the enumeration of others (as it could on SQL Server): a query command reads its whole
// result before handing it to EF, so the connection is free for the next command at once.
using System;
using System.Data;
using System.Data.Common;
using Npgsql;

namespace MPPA.Stubs.EntityFrameworkPostgreSql
{
    internal class BufferedCommand : DbCommand, ICloneable
    {
        private readonly NpgsqlCommand _inner;

        public BufferedCommand(NpgsqlCommand inner) { _inner = inner; }

        public override string CommandText { get { return _inner.CommandText; } set { _inner.CommandText = value; } }
        public override int CommandTimeout { get { return _inner.CommandTimeout; } set { _inner.CommandTimeout = value; } }
        public override CommandType CommandType { get { return _inner.CommandType; } set { _inner.CommandType = value; } }
        public override UpdateRowSource UpdatedRowSource { get { return _inner.UpdatedRowSource; } set { _inner.UpdatedRowSource = value; } }
        public override bool DesignTimeVisible { get { return _inner.DesignTimeVisible; } set { _inner.DesignTimeVisible = value; } }
        protected override DbConnection DbConnection { get { return _inner.Connection; } set { _inner.Connection = (NpgsqlConnection)value; } }
        protected override DbParameterCollection DbParameterCollection { get { return _inner.Parameters; } }
        protected override DbTransaction DbTransaction { get { return _inner.Transaction; } set { _inner.Transaction = (NpgsqlTransaction)value; } }

        public override void Cancel() { _inner.Cancel(); }
        public override int ExecuteNonQuery() { return _inner.ExecuteNonQuery(); }
        public override object ExecuteScalar() { return _inner.ExecuteScalar(); }
        public override void Prepare() { _inner.Prepare(); }
        protected override DbParameter CreateDbParameter() { return _inner.CreateParameter(); }
        public object Clone() { return new BufferedCommand(_inner.Clone()); }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            var table = new DataTable();
            using (var reader = _inner.ExecuteReader(behavior & ~CommandBehavior.SequentialAccess))
            {
                // PostgreSQL has no one-byte integer: the model's byte columns are int2 and are read back as byte.
                for (int i = 0; i < reader.FieldCount; i++)
                    table.Columns.Add("c" + i, reader.GetFieldType(i) == typeof(short) ? typeof(byte) : reader.GetFieldType(i));
                var values = new object[reader.FieldCount];
                while (reader.Read())
                {
                    reader.GetValues(values);
                    table.Rows.Add(values);
                }
            }
            return table.CreateDataReader();
        }
    }
}
