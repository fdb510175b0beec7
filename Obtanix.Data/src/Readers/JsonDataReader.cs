/*
 * Loads a JSON array of flat objects with string values into a DataTable named after the file. The
 * columns are the union of the keys found across all objects, each typed as string, and each
 * object becomes one row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace Obtanix.Data.Readers
{
    public class JsonDataReader : IDataReader
    {
        public string FilePath { get; private set; }

        public JsonDataReader(string filePath)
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
                {
                    var json = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(sr.ReadToEnd());

                    // Keys are gathered from every object, so a key that first appears in a later
                    // object still gets its own column.
                    var keys = json.SelectMany(d => d.Keys).Distinct().ToArray();

                    // An empty array gives no keys, which leaves a table with neither columns nor
                    // rows.
                    if (keys.Length != 0)
                    {
                        var valueType = typeof(string);
                        table.Columns.AddRange(keys.Select(d => new DataColumn(d, valueType)).ToArray());
                        foreach (var dict in json)
                        {
                            // Values are looked up through the shared key list so cells line up
                            // with columns; a key the object lacks gives null for that cell.
                            table.Rows.Add(keys.Select(d => dict.ContainsKey(d) ? dict[d] : default(string)).ToArray());
                        }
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
