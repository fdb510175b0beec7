// Stand-in for CsvHelper 2.x's CsvReader: the members that Obtanix.Data's CSVDataReader calls.
// Parsing is handed on to the framework's TextFieldParser; blank lines are skipped.
using System;
using System.IO;
using Microsoft.VisualBasic.FileIO;

namespace CsvHelper
{
    public class CsvReader : IDisposable
    {
        private readonly TextFieldParser parser;

        public CsvReader(TextReader reader)
        {
            parser = new TextFieldParser(reader) { TextFieldType = FieldType.Delimited, HasFieldsEnclosedInQuotes = true };
            parser.SetDelimiters(",");
        }

        /// <summary>
        /// The first record, read by the first call to Read.
        /// </summary>
        public string[] FieldHeaders { get; private set; }

        public string[] CurrentRecord { get; private set; }

        /// <summary>
        /// Moves to the next record; the first call reads the header record first.
        /// </summary>
        public bool Read()
        {
            if (FieldHeaders == null)
            {
                if (parser.EndOfData)
                {
                    return false;
                }
                FieldHeaders = parser.ReadFields();
            }
            var record = parser.EndOfData ? null : parser.ReadFields();
            // At the end there is no current record.
            CurrentRecord = record;
            return record != null;
        }

        public void Dispose()
        {
            parser.Close();
        }
    }
}
