/*
 * Keeps an integer ordering column for a LINQ to SQL entity table, optionally scoped by a parent
 * column, and moves rows up or down within that scope. Init reads T's mapping attributes to find
 * the table name and primary key, and checks whether T has the parent property. Move first
 * renumbers the target's scope to 1..n through RefreshOrdering, then swaps the target's ordering
 * value with its neighbour's using raw SQL. GetNextOrdering returns one more than the highest
 * ordering among rows that match a filter object.
 */
namespace Obtanix.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data.Linq;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Lets callers use an Ordering&lt;T&gt; without naming the entity type, so ids and filters are
    /// passed as object.
    /// </summary>
    public interface IOrdering
    {
        void Move(object id, bool isUp);

        int GetNextOrdering(object filter);
    }

    /// <summary>
    /// 排序
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class Ordering<T> : IOrdering where T : class
    {
        /// <summary>
        /// 数据上下文
        /// </summary>
        public DataContext DB { get; set; }

        /// <summary>
        /// 排序在数据库中的字段名
        /// </summary>
        public string OrderingField { get; private set; }

        /// <summary>
        /// 父ID字段名
        /// </summary>
        public string ParentField { get; private set; }

        /// <summary>
        /// 是否带父ID字段
        /// </summary>
        public bool HasParent { get; private set; }

        /// <summary>
        /// 排序表名称
        /// </summary>
        public string TableName { get; private set; }

        /// <summary>
        /// 主键字段
        /// </summary>
        public string PrimaryKeyField { get; private set; }

        /// <summary>
        /// 排序表实体
        /// </summary>
        public Table<T> Table { get; private set; }

        /// <summary>
        /// 排序表实体属性
        /// </summary>
        public static readonly System.Reflection.PropertyInfo[] ENTITY_PROPS = typeof(T).GetProperties();

        /// <summary>
        /// Renumbers the ordering column by its current order, so values 3, 7, 10 become 1, 2, 3.
        /// {0} is the table, {1} the primary key column, {2} the ordering column and {3} an
        /// optional WHERE clause. The row numbers are staged in #Temp and joined back on the key.
        /// </summary>
        protected static readonly string refreshOrderingSql =
                        @"SELECT ROW_NUMBER() OVER (ORDER BY {2} ASC) AS RowNumber, {1}
                                                                INTO #Temp
                                                                FROM {0}
                                                                {3}
                                                                Order By {2}

                                                                UPDATE {0}
                                                                SET {2} = TM.RowNumber
                                                                FROM {0} M, #Temp TM
                                                                WHERE M.{1} = TM.{1}
                                                                DROP TABLE #Temp";

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="db">数据上下文</param>
        public Ordering(DataContext db)
        {
            Init(db, "Ordering", "ParentID");
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="db">数据上下文</param>
        /// <param name="orderingField">排序字段名称</param>
        /// <param name="parentField">父ID字段名称</param>
        public Ordering(DataContext db, string orderingField, string parentField)
        {
            Init(db, orderingField, parentField);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="db">数据上下文</param>
        /// <param name="orderingField">排序字段名称</param>
        /// <param name="parentField">父ID字段名称</param>
        private void Init(DataContext db, string orderingField, string parentField)
        {
            Type entityType = typeof(T);

            // The table name comes from the Table attribute when it has a Name, otherwise from the
            // class name.
            System.Data.Linq.Mapping.TableAttribute tableAttribute = System.Attribute.GetCustomAttributes(entityType)
                .SingleOrDefault(a => a.GetType() == typeof(System.Data.Linq.Mapping.TableAttribute)) as
                System.Data.Linq.Mapping.TableAttribute;
            this.TableName = tableAttribute != null && !string.IsNullOrEmpty(tableAttribute.Name) ? tableAttribute.Name : entityType.Name;

            this.Table = db.GetTable<T>();
            if (this.Table == null)
            {
                throw new Exception(string.Format("不存在指定表 {0}.", this.TableName));
            }

            this.DB = db;

            this.OrderingField = orderingField;
            this.ParentField = parentField;

            // Takes the mapped Name, or else the property name, of a Column attribute marked
            // IsPrimaryKey; if several properties are keys, the last one visited wins.
            ENTITY_PROPS.ToList().ForEach(p =>
            {
                var columnAttribute = System.Attribute.GetCustomAttributes(p)
                            .SingleOrDefault(a => a.GetType() == typeof(System.Data.Linq.Mapping.ColumnAttribute)) as
                           System.Data.Linq.Mapping.ColumnAttribute;
                if (columnAttribute != null)
                {
                    if (columnAttribute.IsPrimaryKey)
                    {
                        PrimaryKeyField = (string.IsNullOrEmpty(columnAttribute.Name) ? p.Name : columnAttribute.Name);
                    }
                }
            });
            // Move and RefreshOrdering address single rows by this key, so construction fails
            // without it.
            if (string.IsNullOrEmpty(PrimaryKeyField))
            {
                throw new Exception(string.Format("没有找到表{0}主键字段!", TableName));
            }
            {
                // True when T has a property whose name equals ParentField ignoring case; later
                // lookups of the parent property by name depend on this.
                this.HasParent = ENTITY_PROPS.Where(p => p.Name.ToLower() == this.ParentField.ToLower()) != null
                  && ENTITY_PROPS.Where(p => p.Name.ToLower() == this.ParentField.ToLower()).Count() > 0;
            }
        }

        /// <summary>
        /// 刷新顺序
        /// </summary>
        /// <param name="id">当前ID</param>
        protected virtual void RefreshOrdering(object id)
        {
            string whereSql = string.Empty;
            object parentID = null;
            if (HasParent)
            {
                // The format runs before ={0} is appended, so {0} survives as a query parameter
                // that ExecuteQuery fills with id.
                var parentFieldSql = string.Format(@"SELECT {0} FROM {1} WHERE [{2}]", ParentField, this.TableName, this.PrimaryKeyField) + "={0}";
                // Reads the moved row's parent value, typed as the parent property's type; it is
                // null for a null parent or when no row matches.
                parentID =
                  DB.ExecuteQuery(ENTITY_PROPS.Single(p => p.Name.ToLower() == this.ParentField.ToLower()).PropertyType, parentFieldSql, id)
                  .Cast<object>().FirstOrDefault();
                // Only rows sharing that parent are renumbered, and a null parent needs IS NULL,
                // because =NULL matches no row in SQL.
                whereSql =
                  string.Format("WHERE [{0}]", ParentField) + (parentID == null ? " IS NULL" : "={0}");
            }
            // whereSql is substituted as {3}, so its {0} is not consumed by this Format and
            // becomes the parameter for parentID.
            var sql = string.Format(
                refreshOrderingSql,
                this.TableName,
                PrimaryKeyField,
                OrderingField,
                whereSql);
            if (parentID == null)
            {
                DB.ExecuteCommand(sql);
            }
            else
            {
                DB.ExecuteCommand(sql, parentID);
            }
        }

        /// <summary>
        /// 上下移动
        /// </summary>
        /// <param name="id">移动对象ID</param>
        /// <param name="isUp">是否上移</param>
        public virtual void Move(object id, bool isUp)
        {
            // After renumbering, the values in the scope are contiguous from 1, so the neighbour
            // sits at from - 1 or from + 1.
            RefreshOrdering(id);

            string selectSql = "SELECT * FROM {0} WHERE {1}";

            var ordering =
              DB.ExecuteQuery<T>(
                string.Format(selectSql, TableName, "[" + this.PrimaryKeyField + "]={0}"), id).FirstOrDefault();
            if (ordering == null)
            {
                throw new Exception(
                  string.Format("无法完成操作,因为不存在主键为{0}的记录.", id));
            }
            string isNullSql = " IS NULL";
            object parentID = null;
            string whereSql = string.Empty;
            string updateSql = "UPDATE {0} SET {1}";
            string updateToSql = string.Format(updateSql, TableName, "[" + OrderingField + "]={0}");
            string updateFromSql = updateToSql;
            string selectMaxSql = string.Format("SELECT MAX({0}) FROM {1}", OrderingField, TableName);
            if (HasParent)
            {
                PropertyInfo parentProp = ENTITY_PROPS
                  .Single(p => p.Name.ToLower() == this.ParentField.ToLower());
                parentID = parentProp.GetValue(ordering, null);
                whereSql = string.Format(" WHERE [{0}]", ParentField);
                // Gives SET [Ordering]={0} WHERE [ParentID]={1} AND [Ordering]={2}, or with a null
                // parent IS NULL AND [Ordering]={1}, which matches the argument lists passed
                // below.
                updateToSql += whereSql +
                               (parentID == null ?
                               isNullSql + 
                               " AND [" + OrderingField + "]={1}" : "={1} AND [" + OrderingField + "]={2}");
                selectMaxSql += whereSql + (parentID == null ? isNullSql : "={0}");
            }
            else
            {
                updateToSql += " WHERE [" + OrderingField + "]={1}";
            }
            // The maximum is taken within the same parent scope; an empty scope gives null, which
            // is treated as 1.
            var maxOrdering = parentID != null
                              ? DB.ExecuteQuery<int?>(
                                  selectMaxSql, parentID).FirstOrDefault()
                              : DB.ExecuteQuery<int?>(selectMaxSql).FirstOrDefault();
            if (maxOrdering == null)
            {
                maxOrdering = 1;
            }
            var orderingProp =
              ENTITY_PROPS
              .Single(p => p.Name == this.OrderingField);

            // Example: moving the row at 2 up gives to = 1; moving the row at 3 down when the
            // maximum is 3 gives to = 4, which is out of range, so nothing is changed.
            int from = (int)orderingProp.GetValue(ordering, null);
            int to = from + (isUp ? -1 : 1);
            if (to < 1 || to > maxOrdering.Value)
            {
                return;
            }
            // First the neighbour that holds to is given from, limited to the same parent; without
            // a parent the statement is SET ={0} WHERE [Ordering]={1}.
            if (parentID != null)
            {
                DB.ExecuteCommand(
                    updateToSql,
                    from, parentID, to);
            }
            else
            {
                DB.ExecuteCommand(updateToSql, from, to);
            }
            // Then the moved row gets to by its primary key. The order matters: updating this row
            // first would leave two rows at to, and the neighbour update would then change both.
            DB.ExecuteCommand(updateFromSql + " WHERE [" + PrimaryKeyField + "]={1}", to, id);
        }

        /// <summary>
        /// 获取新条目的最大序号
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public virtual int GetNextOrdering(object filter)
        {
            // filter property names are used as column names, for example new { ParentID = 5 }
            // gives WHERE [ParentID]={0}. Existing 1, 2, 4 gives 5; no matching rows gives 1.
            var props = filter.GetType().GetProperties();
            // Each public property of filter becomes an equality condition on the column of the
            // same name.
            Dictionary<string, object> properties = new Dictionary<string, object>();
            foreach (var prop in props)
            {
                properties.Add(prop.Name, prop.GetValue(filter, null));
            }
            var sql = string.Format("SELECT [{0}] FROM {1}", OrderingField, TableName);
            if (properties.Count > 0)
            {
                int i = 0;
                // The placeholder counter advances only for non-null values, so the indices line
                // up with the argument array built below, which drops nulls in the same order.
                // Example: new { ParentID = (int?)null, Type = 2 } gives [ParentID] IS NULL AND
                // [Type]={0} with arguments [2].
                Func<KeyValuePair<string, object>, string> exp = p => string.Format("[{0}]", p.Key) +
                (p.Value == null ? " IS NULL" : "={" + (i++).ToString() + "}");
                sql += " WHERE " + properties.Select(exp).Aggregate((p1, p2) => p1 + " AND " + p2);
            }
            var existingOrderings = this.DB.ExecuteQuery<int>(sql, properties.Where(p => p.Value != null).Select(p => p.Value).ToArray()).ToArray();
            if (existingOrderings.Count() == 0)
            {
                return 1;
            }
            return existingOrderings.Max() + 1;
        }
    }
}
