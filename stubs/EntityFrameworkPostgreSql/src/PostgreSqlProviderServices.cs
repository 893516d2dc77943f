// Stands in for the DbProviderServices of a published Entity Framework 6 PostgreSQL provider (none is served):
// builds Npgsql commands from EF's query, insert, update and delete command trees.
using System;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using Npgsql;
using NpgsqlTypes;

namespace MPPA.Stubs.EntityFrameworkPostgreSql
{
    public class PostgreSqlProviderServices : DbProviderServices
    {
        public static readonly PostgreSqlProviderServices Instance = new PostgreSqlProviderServices();

        /// <summary>
        /// The token is fixed and the connection is never opened, and GetDbProviderManifest ignores
        /// the token, so every server gets the same manifest.
        /// </summary>
        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "PostgreSQL";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return new PostgreSqlProviderManifest();
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var command = new NpgsqlCommand();
            var generator = new SqlGenerator(command);
            command.CommandText = generator.Generate(commandTree);
            foreach (var p in commandTree.Parameters)
                command.Parameters.Add(CreateParameter(p.Key, p.Value, null));
            return CreateCommandDefinition(commandTree is DbQueryCommandTree ? new BufferedCommand(command) : (DbCommand)command);
        }

        /// <summary>
        /// Both commandTimeout and storeItemCollection are ignored. Only SQLSTATE 3D000 (the
        /// database does not exist) counts as absent, and any other error on opening is thrown.
        /// </summary>
        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            using (var c = new NpgsqlConnection(connection.ConnectionString))
            {
                try { c.Open(); }
                catch (PostgresException e) when (e.SqlState == "3D000") { return false; }
                return true;
            }
        }

        internal static NpgsqlParameter CreateParameter(string name, TypeUsage type, object value)
        {
            var p = new NpgsqlParameter(name, DbTypeOf(type));
            p.Value = value ?? DBNull.Value;
            return p;
        }

        static NpgsqlDbType DbTypeOf(TypeUsage type)
        {
            var primitive = type.EdmType as PrimitiveType;
            if (primitive == null) throw new NotSupportedException("Parameter of type " + type.EdmType.Name);
            switch (primitive.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Guid: return NpgsqlDbType.Uuid;
                case PrimitiveTypeKind.Boolean: return NpgsqlDbType.Boolean;
                case PrimitiveTypeKind.Byte:
                case PrimitiveTypeKind.SByte:
                case PrimitiveTypeKind.Int16: return NpgsqlDbType.Smallint;
                case PrimitiveTypeKind.Int32: return NpgsqlDbType.Integer;
                case PrimitiveTypeKind.Int64: return NpgsqlDbType.Bigint;
                case PrimitiveTypeKind.Decimal: return NpgsqlDbType.Numeric;
                case PrimitiveTypeKind.Single: return NpgsqlDbType.Real;
                case PrimitiveTypeKind.Double: return NpgsqlDbType.Double;
                case PrimitiveTypeKind.DateTime: return primitive.Name == "date" ? NpgsqlDbType.Date : NpgsqlDbType.Timestamp;
                case PrimitiveTypeKind.Time: return NpgsqlDbType.Time;
                case PrimitiveTypeKind.DateTimeOffset: return NpgsqlDbType.TimestampTz;
                case PrimitiveTypeKind.Binary: return NpgsqlDbType.Bytea;
                default: return NpgsqlDbType.Text;
            }
        }
    }
}
