/*
 * Writes a DataTable to a new Excel file as a single worksheet. The first row holds the column
 * names and each DataRow follows on its own row, with every cell stored as text. The sheet is
 * named after the table, or after DefaultTableName when the table has no name.
 */
using OfficeOpenXml;
using System;
using System.Data;
using System.IO;
using System.Linq;

namespace Obtanix.Data.Writers
{
    public class ExcelDataWriter : IDataWriter
    {
        public string FilePath { get; private set; }
        public string DefaultTableName { get; private set; }

        public ExcelDataWriter(string filePath, string defaultTableName = null)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new ArgumentNullException(nameof(filePath));
            }
            FilePath = filePath;
            // A null name falls back to "Sheet1", while an empty string is kept as given.
            DefaultTableName = defaultTableName ?? "Sheet1";
        }

        #region IDataWriter 成员

        public void Write(DataTable table)
        {
            if (table == null)
            {
                throw new ArgumentNullException(nameof(table));
            }
            // Because this returns before the file is opened, a table without columns leaves any
            // existing file untouched.
            if (table.Columns.Count < 1)
            {
                return;
            }

            var tableName = string.IsNullOrEmpty(table.TableName) ? DefaultTableName : table.TableName;

            // FileMode.Create replaces any existing file at FilePath.
            using (var fs = new FileStream(FilePath, FileMode.Create))
            using (var ps = new ExcelPackage(fs))
            {
                // 第一行记录原始 ColumnName，然后是每一行 DataRow 对应的单元格值。
                // 说明：
                //      Sheet名：取表名，为空时使用默认表名。
                //      单元格：都使用 文本方式 保存 —— 目的是兼容：有些 "类型"/"怪异值" 无法直接保存成原始值。

                var rowLength = table.Rows.Count;
                var columnLength = table.Columns.Count;
                #region 生成 sheet

                var sheet = ps.Workbook.Worksheets.Add(tableName);

                // 按照原始列名写
                for (int ci = 1; ci <= columnLength; ci++)
                {
                    sheet.Cells[1, ci].Value = table.Columns[ci - 1].ColumnName;
                }

                // Sheet rows are 1-based and row 1 holds the headers, so table row i lands on
                // sheet row i + 2; with 3 rows, sheet rows 2 to 4 are written.
                for (int ri = 2; ri <= rowLength + 1; ri++)
                {
                    var row = table.Rows[ri - 2];
                    for (int ci = 1; ci <= columnLength; ci++)
                    {
                        // DBNull values print as empty strings through ToString.
                        sheet.Cells[ri, ci].Value = (row[ci - 1] ?? string.Empty).ToString();
                    }
                }
                #endregion

                // Save writes the built package into the open file stream before both are
                // disposed.
                ps.Save();
            }
        }
        #endregion
    }
}
