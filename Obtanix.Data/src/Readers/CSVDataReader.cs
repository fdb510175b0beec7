/*
 * Loads a CSV file into a DataTable named after the file, with every column typed as string. The
 * header normally comes from the reader's header row. When that header's first field is blank, as
 * with leading blank lines in a spreadsheet export, the first record whose first field is
 * non-blank becomes the header instead. Every record after the header becomes a row, in file
 * order.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;

namespace Obtanix.Data.Readers
{
    public class CSVDataReader : IDataReader
    {
        public string FilePath { get; private set; }

        public CSVDataReader(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new ArgumentNullException(nameof(filePath));
            }
            FilePath = filePath;
        }

        #region IDataReader 成员
        public DataTable ToDataTable()
        {
            try
            {
                var tableName = Path.GetFileNameWithoutExtension(FilePath);
                var table = new DataTable(tableName);
                using (var sr = new StreamReader(FilePath))
                using (var reader = new CsvHelper.CsvReader(sr))
                {
                    // Columns are only added inside this branch, so a file with no record after
                    // its header returns a table with no columns at all.
                    if (reader.Read())
                    {
                        if (reader.FieldHeaders.Length != 0 && string.IsNullOrWhiteSpace(reader.FieldHeaders[0]))
                        {
                            // 处理 excel 写出的 csv 的首行是空行的情况。
                            while (string.IsNullOrWhiteSpace(reader.CurrentRecord[0]) && reader.Read());
                            // The skip loop ends either when Read runs out or on a non-blank first
                            // field, and this check tells the two apart; a file whose records all
                            // start blank returns the empty, column-less table.
                            if (reader.CurrentRecord == null || string.IsNullOrWhiteSpace(reader.CurrentRecord[0])) // 排除全空的情况
                            {
                                return table;
                            }
                            table.Columns.AddRange(reader.CurrentRecord.Select(d => new DataColumn(d, typeof(string))).ToArray());
                            if (!reader.Read()) // 仅有一行数据[列名行]时提前结束
                            {
                                return table;
                            }
                        }
                        else
                        {
                            table.Columns.AddRange(reader.FieldHeaders.Select(d => new DataColumn(d, typeof(string))).ToArray());
                        }
                        do
                        {
                            // Each record is added as a whole array, so one with more fields than
                            // there are columns makes Rows.Add throw, just as repeated header
                            // names already make AddRange throw.
                            table.Rows.Add(reader.CurrentRecord);
                        } while (reader.Read());
                    }
                }
                return table;
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

    }
}
