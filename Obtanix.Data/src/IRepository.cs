/*
 * Declares the repository contract: a base interface that exposes a LINQ to SQL DataContext and
 * Save, and a generic interface that adds querying, plus add, update and delete for single
 * entities or ranges of T.
 */
namespace Obtanix.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data.Linq;
    using System.Linq;

    /// <summary>
    /// 数据库操作仓储接口
    /// </summary>
    internal interface IRepository : IDisposable
    {
        DataContext DB { get; }

        /// <summary>
        /// 保存
        /// </summary>
        void Save();
    }


    /// <summary>
    /// 数据库操作仓储接口
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal interface IRepository<T> : IRepository
        where T : class
    {
        IQueryable<T> GetAll();

        void Add(T obj);

        void AddRange(IEnumerable<T> objs);

        void Update(T obj);

        void UpdateRange(IEnumerable<T> objs);

        void Delete(T obj);

        void DeleteRange(IEnumerable<T> objs);
    }
}
