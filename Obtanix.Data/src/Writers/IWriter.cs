/*
 * Contract for sinks that write a sequence of typed items.
 */
using System.Collections.Generic;
namespace Obtanix.Data.Writers
{
    /// <summary>
    /// 数据写入
    /// </summary>
    public interface IWriter<T>
    {
        void Write(IEnumerable<T> items);
    }
}
