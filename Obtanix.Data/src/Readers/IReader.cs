/*
 * Contract for sources that return all their items as typed objects.
 */
using System.Collections.Generic;
namespace Obtanix.Data.Readers
{
    /// <summary>
    /// 数据拉取
    /// </summary>
    public interface IReader<T>
    {
        IEnumerable<T> GetAll();
    }
}
