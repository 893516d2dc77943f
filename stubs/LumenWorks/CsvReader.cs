// Stands in for LumenWorks.Framework.IO.Csv.CsvReader of the LumenWorksCsvReader package: a
// forward-only IDataReader over CSV text, here handing its work on to CsvHelper's CsvDataReader.
using System.Globalization;
using System.IO;
using CsvHelper.Configuration;

namespace LumenWorks.Framework.IO.Csv
{
    public class CsvReader : CsvHelper.CsvDataReader
    {
        public CsvReader(TextReader reader, bool hasHeaders)
            : base(new CsvHelper.CsvReader(reader, new CsvConfiguration(CultureInfo.InvariantCulture) { HasHeaderRecord = hasHeaders }))
        {
        }
    }
}
