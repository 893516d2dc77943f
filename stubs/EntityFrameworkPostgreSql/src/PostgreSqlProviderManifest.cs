// Stands in for the provider manifest of a published Entity Framework 6 PostgreSQL provider (none is served):
// the PostgreSQL store types and their mapping to and from EDM types, with the facets EF asks for.
using System;
using System.Data.Entity.Core;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.IO;
using System.Xml;

namespace MPPA.Stubs.EntityFrameworkPostgreSql
{
    public class PostgreSqlProviderManifest : DbXmlEnabledProviderManifest
    {
        const string Ns = "http://schemas.microsoft.com/ado/2006/04/edm/providermanifest";

        static string T(string name, string kind, string facets = "")
        {
            return "<Type Name=\"" + name + "\" PrimitiveTypeKind=\"" + kind + "\">" + (facets == "" ? "" : "<FacetDescriptions>" + facets + "</FacetDescriptions>") + "</Type>";
        }

        const string Precision = "<Precision Minimum=\"0\" Maximum=\"6\" DefaultValue=\"6\" Constant=\"false\" />";
        const string Unbounded = "<MaxLength DefaultValue=\"1073741823\" Constant=\"true\" />";
        const string StringFacets = "<Unicode DefaultValue=\"true\" Constant=\"true\" /><FixedLength DefaultValue=\"false\" Constant=\"true\" />";

        /// <summary>
        /// Only the store types in this list are known, each with just the facets written here;
        /// GetStoreType and GetEdmType look names up only among these.
        /// </summary>
        static readonly string Xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><ProviderManifest Namespace=\"PostgreSql\" xmlns=\"" + Ns + "\"><Types>"
            + T("uuid", "Guid") + T("bool", "Boolean") + T("boolean", "Boolean")
            + T("int2", "Int16") + T("smallint", "Int16") + T("int4", "Int32") + T("integer", "Int32") + T("int8", "Int64") + T("bigint", "Int64")
            + T("float4", "Single") + T("real", "Single") + T("float8", "Double")
            + T("numeric", "Decimal", "<Precision Minimum=\"1\" Maximum=\"1000\" DefaultValue=\"18\" Constant=\"false\" /><Scale Minimum=\"0\" Maximum=\"1000\" DefaultValue=\"2\" Constant=\"false\" />")
            + T("text", "String", Unbounded + StringFacets)
            + T("varchar", "String", "<MaxLength Minimum=\"1\" Maximum=\"10485760\" DefaultValue=\"255\" Constant=\"false\" />" + StringFacets)
            + T("timestamp", "DateTime", Precision) + T("date", "DateTime", Precision) + T("time", "Time", Precision) + T("timestamptz", "DateTimeOffset", Precision)
            + T("bytea", "Binary", Unbounded + "<FixedLength DefaultValue=\"false\" Constant=\"true\" />")
            + "</Types></ProviderManifest>";

        public PostgreSqlProviderManifest() : base(XmlReader.Create(new StringReader(Xml))) { }

        /// <summary>
        /// Every information type ends in ProviderIncompatibleException here, where EF's SQL Server
        /// provider returns readers for its store schema definition and mapping, so a tool that
        /// asks the provider for its store schema fails with this manifest.
        /// </summary>
        protected override XmlReader GetDbInformation(string informationType)
        {
            throw new ProviderIncompatibleException("PostgreSqlProviderManifest has no " + informationType);
        }

        public override bool SupportsEscapingLikeArgument(out char escapeCharacter)
        {
            escapeCharacter = '!';
            return true;
        }

        public override string EscapeLikeArgument(string argument)
        {
            return argument.Replace("!", "!!").Replace("%", "!%").Replace("_", "!_");
        }

        PrimitiveType Store(string name)
        {
            return StoreTypeNameToStorePrimitiveType[name];
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            var kind = ((PrimitiveType)edmType.EdmType).PrimitiveTypeKind;
            Facet f;
            switch (kind)
            {
                case PrimitiveTypeKind.String:
                    if (edmType.Facets.TryGetValue("MaxLength", false, out f) && !f.IsUnbounded && f.Value != null)
                        return TypeUsage.CreateStringTypeUsage(Store("varchar"), true, false, (int)f.Value);
                    return TypeUsage.CreateDefaultTypeUsage(Store("text"));
                case PrimitiveTypeKind.Decimal:
                    byte precision = 18, scale = 2;
                    if (edmType.Facets.TryGetValue("Precision", false, out f) && !f.IsUnbounded && f.Value != null) precision = (byte)f.Value;
                    if (edmType.Facets.TryGetValue("Scale", false, out f) && !f.IsUnbounded && f.Value != null) scale = (byte)f.Value;
                    return TypeUsage.CreateDecimalTypeUsage(Store("numeric"), precision, scale);
                case PrimitiveTypeKind.Guid: return TypeUsage.CreateDefaultTypeUsage(Store("uuid"));
                case PrimitiveTypeKind.Boolean: return TypeUsage.CreateDefaultTypeUsage(Store("bool"));
                case PrimitiveTypeKind.Byte:
                case PrimitiveTypeKind.SByte:
                case PrimitiveTypeKind.Int16: return TypeUsage.CreateDefaultTypeUsage(Store("int2"));
                case PrimitiveTypeKind.Int32: return TypeUsage.CreateDefaultTypeUsage(Store("int4"));
                case PrimitiveTypeKind.Int64: return TypeUsage.CreateDefaultTypeUsage(Store("int8"));
                case PrimitiveTypeKind.Single: return TypeUsage.CreateDefaultTypeUsage(Store("float4"));
                case PrimitiveTypeKind.Double: return TypeUsage.CreateDefaultTypeUsage(Store("float8"));
                case PrimitiveTypeKind.DateTime: return TypeUsage.CreateDefaultTypeUsage(Store("timestamp"));
                case PrimitiveTypeKind.Time: return TypeUsage.CreateDefaultTypeUsage(Store("time"));
                case PrimitiveTypeKind.DateTimeOffset: return TypeUsage.CreateDefaultTypeUsage(Store("timestamptz"));
                case PrimitiveTypeKind.Binary: return TypeUsage.CreateDefaultTypeUsage(Store("bytea"));
            }
            throw new NotSupportedException("No PostgreSQL type for " + kind);
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            var name = storeType.EdmType.Name;
            var edm = PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind);
            Facet f;
            if (name == "varchar")
            {
                if (storeType.Facets.TryGetValue("MaxLength", false, out f) && !f.IsUnbounded && f.Value != null)
                    return TypeUsage.CreateStringTypeUsage(edm, true, false, (int)f.Value);
                return TypeUsage.CreateStringTypeUsage(edm, true, false);
            }
            if (name == "text") return TypeUsage.CreateStringTypeUsage(edm, true, false);
            if (name == "numeric")
            {
                byte p, s;
                if (storeType.Facets.TryGetValue("Precision", false, out f) && !f.IsUnbounded && f.Value != null && (p = (byte)f.Value) > 0
                    && storeType.Facets.TryGetValue("Scale", false, out f) && !f.IsUnbounded && f.Value != null && (s = (byte)f.Value) >= 0)
                    return TypeUsage.CreateDecimalTypeUsage(edm, p, s);
                return TypeUsage.CreateDecimalTypeUsage(edm);
            }
            if (name == "bytea") return TypeUsage.CreateBinaryTypeUsage(edm, false);
            return TypeUsage.CreateDefaultTypeUsage(edm);
        }
    }
}
