/*
 * Wraps a LINQ to SQL DataContext in repositories that queue inserts, updates and deletes on its
 * tables. These changes are written only when Save, or the Save extension, calls SubmitChanges.
 * The non-generic base finds a table from an object's runtime type. The generic subclass binds one
 * Table<T> at construction, raises its own Deleted event before queuing a delete, and leaves
 * Update to each entity repository. Both save paths lock the context instance and retry once after
 * resolving change conflicts.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Linq.Expressions;

namespace Obtanix.Data
{
    /// <summary>
    /// 非泛型类数据仓库的基类
    /// </summary>
    public class RepositoryBase : IRepository, IDisposable
    {
        /// <summary>
        /// Every operation uses this context. The parameterless constructor leaves it null until a
        /// subclass assigns DB through the protected setter.
        /// </summary>
        private DataContext db;

        /// <summary>
        /// 数据上下文
        /// </summary>
        public virtual DataContext DB
        {
            get { return db; }
            protected set
            {
                db = value;
            }
        }

        /// <summary>
        /// 利用给定的数据上下文创建 数据仓库的新实例 
        /// </summary>
        /// <param name="db"></param>
        public RepositoryBase(DataContext db)
        {
            this.db = db;
        }

        /// <summary>
        /// 创建 数据仓库的新实例 
        /// </summary>
        public RepositoryBase()
        {
        }

        /// <summary>
        /// 验证数据对象
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="name"></param>
        protected static void CheckArg(object obj, string name = "obj")
        {
            // The name argument becomes the exception's ParamName, so callers pass their own
            // parameter name, as DeleteRange does with "objs".
            if (obj == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        /// <summary>
        /// 删除指定对象
        /// </summary>
        /// <param name="obj">要删除的对象</param>
        public virtual void Delete(object obj)
        {
            CheckArg(obj);
            // Marks the object for deletion in the table chosen by its runtime type. Nothing
            // reaches the database until Save.
            ITable table = db.GetTable(obj.GetType());
            if (table == null)
            {
                throw new ArgumentException("找不到相关表!", "obj");
            }
            table.DeleteOnSubmit(obj);
        }

        /// <summary>
        /// 删除指定对象集合
        /// </summary>
        /// <param name="objs"></param>
        public virtual void DeleteRange(IEnumerable<object> objs)
        {
            CheckArg(objs, "objs");
            // Each item goes through Delete, so a null item throws after earlier items were
            // already marked, and those marks stay pending in the context.
            foreach (var obj in objs)
            {
                Delete(obj);
            }
        }

        /// <summary>
        /// 存储对象
        /// </summary>
        public virtual void Save()
        {
            // Locks on the context instance itself, so concurrent Save calls on repositories
            // sharing one context run one at a time.
            lock (db)
            {
                try
                {
                    DB.SubmitChanges();
                }
                catch (InvalidOperationException)
                {
                    //突破潜在的并发问题
                    DB.ChangeConflicts.ResolveAll(RefreshMode.KeepChanges);
                    // The retry uses the default conflict mode, after keeping local changes over
                    // refreshed database values. If it fails again, the exception propagates to
                    // the caller.
                    DB.SubmitChanges();
                }
            }
        }

        /// <summary>
        /// 利用 <see cref="DB"/> 释放资源
        /// </summary>
        public void Dispose()
        {
            // Disposes the context through the virtual DB property, so other repositories sharing
            // that context can no longer use it.
            DB.Dispose();
        }
    }

    /// <summary>
    /// 扩展操作接口
    /// </summary>
    public static class ExtRepositoryBase
    {
        /// <summary>
        /// 数据库保存
        /// </summary>
        /// <param name="db">数据上下文</param>
        /// <param name="mode"></param>
        public static void Save(this DataContext db, RefreshMode mode = RefreshMode.KeepChanges)
        {
            if (db == null)
            {
                throw new ArgumentNullException("db");
            }
            lock (db)
            {
                // ContinueOnConflict lets the first submit try every change and record each
                // conflict in ChangeConflicts. The catch then resolves what was recorded using the
                // caller's mode.
                try
                {
                    //突破潜在的并发问题
                    db.SubmitChanges(ConflictMode.ContinueOnConflict);
                }
                catch (InvalidOperationException)
                {
                    //突破潜在的并发问题
                    db.ChangeConflicts.ResolveAll(mode);
                    // The second submit uses the default conflict mode, and a further failure here
                    // is not caught.
                    db.SubmitChanges();
                }
            }
        }

        /// <summary>
        /// 获取分页后的数据集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        /// <param name="startIndex">开始条数下标</param>
        /// <param name="size">取出数量</param>
        /// <param name="total"></param>
        /// <returns></returns>
        public static IQueryable<T> GetPartialData<T>(this IEnumerable<T> data, int startIndex, int size, ref int total)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            var queryData = data.AsQueryable();
            // Counts the whole sequence before paging, so total covers all items. The returned
            // page is deferred and enumerates the source again when read.
            total = queryData.Count();
            // startIndex is an item offset, not a page number: for 25 items, startIndex 20 and
            // size 10 give a total of 25 and a page holding the last 5 items.
            return queryData.Skip(startIndex).Take(size);
        }
    }

    /// <summary>
    /// 被删除记录时传递的参数
    /// </summary>
    /// <typeparam name="T">删除记录的类型</typeparam>
    public class DeletedRecordEventArgs<T> : EventArgs where T : class
    {
        /// <summary>
        /// 被删除的记录
        /// </summary>
        public T Record { get; set; }
    }

    /// <summary>
    /// 数据仓库的基类.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class RepositoryBase<T> : RepositoryBase, IRepository<T> where T : class
    {
        // 用于编辑值为空字符时使用
        private const string notEmpty = " ";

        /// <summary>
        /// 实体属性
        /// </summary>
        public readonly static System.Reflection.PropertyInfo[] DATA_PROPS = typeof(T).GetProperties();

        /// <summary>
        /// 被删除记录时激发
        /// </summary>
        public event EventHandler<DeletedRecordEventArgs<T>> Deleted;

        #region Ctor

        /// <summary>
        /// 利用给定的数据上下文创建新实例
        /// </summary>
        /// <param name="db"></param>
        public RepositoryBase(DataContext db)
            : base(db)
        {
            // Binds the typed table once, so every query and queued change in this repository
            // targets the same Table<T> of the given context.
            Table = db.GetTable<T>();
        }

        #endregion Ctor

        /// <summary>
        /// 表
        /// </summary>
        public Table<T> Table { get; private set; }

        /// <summary>
        /// 编辑时处理默认值为空的情况以便于sql更新操作
        /// </summary>
        /// <param name="oldValue"></param>
        /// <returns></returns>
        protected static string EditDefValue(string oldValue)
        {
            // Returns a single space for null or empty input and an empty string otherwise:
            // EditDefValue(null) gives " ", and EditDefValue("abc") gives "".
            return string.IsNullOrEmpty(oldValue) ? notEmpty : string.Empty;
        }

        #region IRepository Members

        /// <summary>
        /// 根据查询条件获取一个实体对象.
        /// </summary>
        /// <param name="conditions">查询条件</param>
        public virtual T Get(Expression<Func<T, bool>> conditions)
        {
            // Returns null when no row matches; when several rows match, only the first is taken.
            return Table.FirstOrDefault(conditions);
        }


        /// <summary>
        /// 返回满足查询条件的对象，该查询条件可以返回一个object，也可以是一个IQueryable<object>对象集合
        /// </summary>
        /// <param name="conditions">查询条件</param>
        /// <returns>满足条件的对象集合</returns>
        public virtual IQueryable<T> Find(Expression<Func<T, bool>> conditions)
        {
            // Builds on GetAll, so a subclass that overrides GetAll to narrow the set also narrows
            // Find. The query runs only when it is enumerated.
            return GetAll().Where(conditions);
        }

        /// <summary>
        /// 获取所有的数据对象
        /// </summary>
        /// <returns></returns>
        public virtual IQueryable<T> GetAll()
        {
            return Table;
        }

        /// <summary>
        /// 添加一个实体
        /// </summary>
        /// <param name="obj">实体对象</param>
        public virtual void Add(T obj)
        {
            CheckArg(obj);
            Table.InsertOnSubmit(obj);
        }

        /// <summary>
        /// 批量增加对象
        /// </summary>
        /// <param name="objs"></param>
        public virtual void AddRange(IEnumerable<T> objs)
        {
            if (objs == null)
            {
                throw new ArgumentNullException("objs");
            }
            foreach (var obj in objs)
            {
                Add(obj);
            }
        }

        /// <summary>
        /// 批量更新对象
        /// </summary>
        /// <param name="objs"></param>
        public virtual void UpdateRange(IEnumerable<T> objs)
        {
            if (objs == null)
            {
                throw new ArgumentNullException("objs");
            }
            foreach (var obj in objs)
            {
                Update(obj);
            }
        }

        /// <summary>
        /// 删除对象
        /// </summary>
        /// <param name="obj">对象</param>
        public virtual void Delete(T obj)
        {
            CheckArg(obj);
            // Handlers run before the record is marked, so if one throws, that record is not
            // queued for deletion. The object overload inherited from the base class does not
            // raise this event.
            if (Deleted != null)
            {
                Deleted(this, new DeletedRecordEventArgs<T> { Record = obj });
            }
            Table.DeleteOnSubmit(obj);
        }

        /// <summary>
        /// 批量删除对象
        /// </summary>
        /// <param name="objs"></param>
        public virtual void DeleteRange(IEnumerable<T> objs)
        {
            if (objs == null)
            {
                throw new ArgumentNullException("objs");
            }

            foreach (var obj in objs)
            {
                Delete(obj);
            }
        }

        /// <summary>
        /// 更新实体
        /// </summary>
        /// <param name="obj">实体对象</param>
        public abstract void Update(T obj);

        #endregion IRepository Members
    }
}
