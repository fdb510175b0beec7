/*
 * Reads one worksheet of an Excel file into a DataTable whose columns are all strings. The sheet
 * is chosen by TableName or, when none is given, is the first worksheet, and the table takes the
 * sheet's name. The first row of the sheet's value array supplies the column names, and every
 * later row becomes a data row.
 */
using OfficeOpenXml;
using System;
using System.Data;
using System.IO;

namespace Obtanix.Data.Readers
{
    public class ExcelDataReader : IDataReader
    {
        public string FilePath { get; private set; }
        public string TableName { get; private set; }

        public ExcelDataReader(string filePath, string tableName = null)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new ArgumentNullException(nameof(filePath));
            }
            FilePath = filePath;
            TableName = tableName;
        }

        #region IDataReader 成员

        /// <summary>
        /// 简单的将Excel转换成一个 DataTable，仅有一个表头，所有列都按文本读取。
        /// </summary>
        /// <returns></returns>
        public DataTable ToDataTable()
        {
            var table = new DataTable();
            using (var fs = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
            using (var ps = new ExcelPackage(fs))
            {
                //取出指定名称的表，未指定时取第一个表
                var sheet = string.IsNullOrEmpty(TableName) ? ps.Workbook.Worksheets[1] : ps.Workbook.Worksheets[TableName];
                // When no sheet is found, an empty, unnamed table is returned.
                if (sheet != null)
                {
                    table.TableName = sheet.Name;

                    object[,] values;
                    int height, width;
                    values = sheet.Cells.Value as object[,];
                    if (values != null && (height = values.GetLength(0)) + (width = values.GetLength(1)) > 0)
                    {
                        for (int i = 0; i < width; i++)
                        {
                            // A blank header cell falls back to its zero-based column index, so an
                            // empty third header becomes "2"; repeated header text makes
                            // Columns.Add throw.
                            table.Columns.Add(new DataColumn((values[0, i] ?? i).ToString(), typeof(string)));
                        }

                        // Starts at 1 because row 0 was used for headers, so a sheet holding only
                        // a header row yields columns but no rows.
                        for (int h = 1; h < height; h++)
                        {
                            var row = table.NewRow();
                            for (int w = 0; w < width; w++)
                            {
                                // Values go through ToString, so numbers and dates are formatted
                                // with the current culture and empty cells become empty strings.
                                row[w] = (values[h, w] ?? string.Empty).ToString();
                            }
                            table.Rows.Add(row);
                        }
                    }

                }
            }
            return table;
        }

        #endregion

    }
}
