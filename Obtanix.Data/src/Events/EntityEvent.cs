/*
 * Publishes static, per-entity-type notifications around database writes. ExtDataContext's
 * ExecuteInsert, ExecuteUpdate and ExecuteDelete each call the matching On...ing method, run the
 * dynamic command, then call the On...ed method, passing the context as sender. Because the events
 * are static members of a generic class, each closed TEntity has its own subscribers, shared by
 * every context in the process. A handler for a base type is not raised for a derived entity. Each
 * raise builds a new EventArgs carrying the entity and an EventType that tells which stage fired.
 */
using System;

namespace Obtanix.Data.Events
{
    /// <summary>
    /// 表示实体操作提交到数据库时产生的提示事件.
    /// </summary>
    /// <typeparam name="TEntity">实体类型</typeparam>
    public class EntityEvent<TEntity>
        where TEntity : class
    {
        #region 实体添加前提示事件(Adding)

        ///<summary> 实体添加前提示事件(Adding) </summary>
        public static event EventHandler<EventArgs<TEntity>> Adding;

        /// <summary>
        /// Runs before ExecuteDynamicInsert. A handler that throws stops the insert from running,
        /// and no Added event follows.
        /// </summary>
        internal static void OnAdding(object sender, TEntity entity)
        {
            // With no subscribers the event field is null, so raising is skipped and no argument
            // object is allocated.
            if (EntityEvent<TEntity>.Adding != null)
            {
                EntityEvent<TEntity>.Adding(sender, new EventArgs<TEntity>(entity, EventType.Adding));
            }
        }

        #endregion 实体添加前提示事件(Adding)

        #region 实体添加后提示事件(Added)

        ///<summary> 实体添加后提示事件(Added) </summary>
        public static event EventHandler<EventArgs<TEntity>> Added;

        /// <summary>
        /// Raised only after ExecuteDynamicInsert has returned without throwing.
        /// </summary>
        internal static void OnAdded(object sender, TEntity entity)
        {
            if (EntityEvent<TEntity>.Added != null)
            {
                EntityEvent<TEntity>.Added(sender, new EventArgs<TEntity>(entity, EventType.Added));
            }
        }

        #endregion 实体添加后提示事件(Added)

        #region 提交数据库前提示事件(Changing)

        ///<summary>提交数据库前提示事件(Changing)</summary>
        public static event EventHandler<EventArgs<TEntity>> Changing;

        ///<summary>提交数据库后提示事件(Changed)</summary>
        public static event EventHandler<EventArgs<TEntity>> Changed;

        /// <summary>
        /// Follows the same pattern for updates: a handler that throws here prevents
        /// ExecuteDynamicUpdate.
        /// </summary>
        internal static void OnChanging(object sender, TEntity entity)
        {
            if (EntityEvent<TEntity>.Changing != null)
            {
                EntityEvent<TEntity>.Changing(sender, new EventArgs<TEntity>(entity, EventType.Changing));
            }
        }

        #endregion 提交数据库前提示事件(Changing)

        #region 提交数据库后提示事件(Changed)

        internal static void OnChanged(object sender, TEntity entity)
        {
            if (EntityEvent<TEntity>.Changed != null)
            {
                EntityEvent<TEntity>.Changed(sender, new EventArgs<TEntity>(entity, EventType.Changed));
            }
        }

        #endregion 提交数据库后提示事件(Changed)

        #region 提交数据库前提示事件(Deleting)

        ///<summary>删除提交数据库前提示事件(Deleting)</summary>
        public static event EventHandler<EventArgs<TEntity>> Deleting;

        ///<summary>提交数据库后提示事件(Deleted)</summary>
        public static event EventHandler<EventArgs<TEntity>> Deleted;

        /// <summary>
        /// Deleting fires before ExecuteDynamicDelete and Deleted after it, matching the insert and
        /// update pairs.
        /// </summary>
        internal static void OnDeleting(object sender, TEntity entity)
        {
            if (EntityEvent<TEntity>.Deleting != null)
            {
                EntityEvent<TEntity>.Deleting(sender, new EventArgs<TEntity>(entity, EventType.Deleting));
            }
        }

        #endregion 提交数据库前提示事件(Deleting)

        #region 删除提交数据库后提示事件(Deleted)

        internal static void OnDeleted(object sender, TEntity entity)
        {
            if (EntityEvent<TEntity>.Deleted != null)
            {
                EntityEvent<TEntity>.Deleted(sender, new EventArgs<TEntity>(entity, EventType.Deleted));
            }
        }

        #endregion 删除提交数据库后提示事件(Deleted)
    }

    /// <summary>
    /// 消息事件参数.
    /// </summary>
    /// <typeparam name="TEntity">需要发送的消息实体对象.</typeparam>
    public class EventArgs<TEntity> : EventArgs where TEntity : class
    {
        #region Ctors

        /// <summary>
        /// 初始化 <see cref="T:EventArgs"/> 类的新实例.
        /// </summary>
        public EventArgs()
            : base() { }

        /// <summary>
        /// 初始化 <see cref="T:EventArgs"/> 类的新实例.
        /// </summary>
        /// <param name="entity">事件实体</param>
        /// <param name="type">事件类型</param>
        public EventArgs(TEntity entity, EventType type)
        {
            // Entity and Type are set only here or from inside this assembly, since their setters
            // are internal. The parameterless constructor leaves Entity null and Type at its
            // default.
            Entity = entity;
            Type = type;
        }

        #endregion Ctors

        #region Entity

        /// <summary>
        /// 获取或设置 对于已执行的事件的实体
        /// </summary>
        public TEntity Entity
        {
            get;
            internal set;
        }

        #endregion Entity

        #region EventType

        /// <summary>
        /// 获取或设置事件类型
        /// </summary>
        public EventType Type
        {
            get;
            internal set;
        }

        #endregion EventType
    }
}
