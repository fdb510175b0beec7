/*
 * Base for typed readers: GetAll asks the IDataReader for a whole DataTable, converts each row
 * with the subclass's RowToElement and collects the results into a list.
 */
using System.Collections.Generic;
using System.Data;
namespace Obtanix.Data.Readers
{
    public abstract class ReaderBase<T> : IReader<T>
    {

        #region Ctor

        public ReaderBase(IDataReader dataReader)
        {
            if (dataReader == null)
            {
                throw new System.ArgumentNullException(nameof(dataReader));
            }
            DataReader = dataReader;
        }
        #endregion

        #region Properties

        /// <summary>
        /// 针对目标枚举的数据提供者
        /// </summary>
        public IDataReader DataReader { get; private set; }

        #endregion

        #region Functions

        public IEnumerable<T> GetAll()
        {
            var list = new List<T>();
            // Each call reloads the source through ToDataTable, so results reflect the data at the
            // time of the call.
            var table = DataReader.ToDataTable();
            foreach (DataRow row in table.Rows)
            {
                var item = RowToElement(row);
                // Rows for which RowToElement returns null are dropped, so a subclass can skip a
                // row by returning null.
                if (item != null)
                {
                    list.Add(item);
                }
            }
            return list;
        }

        public abstract T RowToElement(DataRow row);

        #endregion
    }
}
