using System.Data;

namespace Obtanix.Data.Writers
{
    /// <summary>
    /// 定义将 <see cref="DataTable"/> 写出的工具
    /// </summary>
    public interface IDataWriter
    {
        #region Functions

        /// <summary>
        /// 将数据源 <see cref="DataTable"/> 写出
        /// </summary>
        /// <param name="table"></param>
        void Write(DataTable table);

        #endregion
    }
}
