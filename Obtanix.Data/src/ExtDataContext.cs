using Obtanix.Data.Events;
using System;
using System.Data.Common;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;

namespace Obtanix.Data
{
    /// <summary>
    /// 表示一个扩展数据上下文操作接口.
    /// </summary>
    public abstract class ExtDataContext : DataContext
    {
        #region Ctors

        /// <summary>
        /// 初始化 <see cref="T:ExtDataContext"/> 类的新实例.
        /// </summary>
        /// <param name="connection">数据库连接</param>
        public ExtDataContext(System.Data.IDbConnection connection) : base(connection) { }

        /// <summary>
        /// 初始化 <see cref="T:ExtDataContext"/> 类的新实例.
        /// </summary>
        /// <param name="fileOrServerOrConnection">文件名、数据库服务器名或连接字符串</param>
        public ExtDataContext(string fileOrServerOrConnection) : base(fileOrServerOrConnection) { }

        /// <summary>
        /// 初始化 <see cref="T:ExtDataContext"/> 类的新实例.
        /// </summary>
        /// <param name="connection">数据库连接</param>
        /// <param name="mapping">映射</param>
        public ExtDataContext(System.Data.IDbConnection connection, MappingSource mapping) : base(connection, mapping) { }

        /// <summary>
        /// 初始化 <see cref="T:ExtDataContext"/> 类的新实例.
        /// </summary>
        /// <param name="fileOrServerOrConnection">文件名、数据库服务器名或连接字符串</param>
        /// <param name="mapping">映射</param>
        public ExtDataContext(string fileOrServerOrConnection, MappingSource mapping) : base(fileOrServerOrConnection, mapping) { }

        #endregion Ctors

        #region events

        /// <summary>
        /// 执行插入提交
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="entity"></param>
        protected void ExecuteInsert<TEntity>(TEntity entity)
            where TEntity : class
        {
            // Adding runs before the dynamic insert, so a handler can still alter the entity. A
            // handler that throws stops the insert, and Added is then never raised.
            EntityEvent<TEntity>.OnAdding(this, entity);
            ExecuteDynamicInsert(entity);
            EntityEvent<TEntity>.OnAdded(this, entity);
        }

        /// <summary>
        /// 执行更新提交
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="entity"></param>
        protected void ExecuteUpdate<TEntity>(TEntity entity)
            where TEntity : class
        {
            // Same order as inserts: a Changing handler that throws prevents the update and
            // Changed.
            EntityEvent<TEntity>.OnChanging(this, entity);
            ExecuteDynamicUpdate(entity);
            EntityEvent<TEntity>.OnChanged(this, entity);
        }

        /// <summary>
        /// 执行删除提交
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="entity"></param>
        protected void ExecuteDelete<TEntity>(TEntity entity)
            where TEntity : class
        {
            // A Deleting handler that throws prevents the delete and Deleted.
            EntityEvent<TEntity>.OnDeleting(this, entity);
            ExecuteDynamicDelete(entity);
            EntityEvent<TEntity>.OnDeleted(this, entity);
        }

        #endregion events

        #region backup

        /// <summary>
        /// 备份数据库
        /// </summary>
        /// <param name="path">备份存放路径</param>
        public void Backup(string path)
        {
            // ExecuteCommand passes the database name and path as parameters rather than splicing
            // them into the text. WITH FORMAT overwrites any existing backup sets on the target
            // media.
            ExecuteCommand(
                "BACKUP DATABASE {0} TO DISK = {1} WITH FORMAT;", Connection.Database, path);
        }

        #endregion

        #region restore

        /// <summary>
        /// 还原数据库
        /// </summary>
        /// <param name="path">备份所在路径</param>
        public void Restore(string path)
        {
            var dbname = Connection.Database;
            using (var cmd = Connection.CreateCommand())
            {
                // Switching to master and killing every session on the target database gives
                // RESTORE exclusive access. GO is a client batch separator that SQL Server
                // rejects, so the script is split on it below.
                var sql = @"
USE master
GO
declare @spid int
declare getspid cursor for select spid from sysprocesses where dbid=DB_ID(@dbname)
open getspid
fetch next from getspid into @spid
while @@fetch_status<>-1
begin
exec('Kill '+@spid)
fetch next from getspid into @spid
end
close getspid
deallocate getspid
GO
RESTORE DATABASE @dbname FROM DISK = @path
GO
";
                // The same command object is reused for every batch, so each batch sees the same
                // @dbname and @path parameters.
                var dbParam = cmd.CreateParameter();
                dbParam.ParameterName = "@dbname";
                dbParam.Value = (object)dbname ?? DBNull.Value;
                cmd.Parameters.Add(dbParam);
                var pathParam = cmd.CreateParameter();
                pathParam.ParameterName = "@path";
                pathParam.Value = (object)path ?? DBNull.Value;
                cmd.Parameters.Add(pathParam);
                Connection.Open();
                try
                {
                    // Split is case-sensitive and matches GO anywhere in the text. Any text added to
                    // the script must therefore not contain uppercase GO except as a separator.
                    foreach (var item in sql.Split(new[] { "GO" }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        cmd.CommandText = item;
                        cmd.ExecuteNonQuery();
                    }
                    // The script ended in master: back to the restored database.
                    Connection.ChangeDatabase(dbname);
                }
                finally
                {
                    // Closed again, as the context left it, so its later queries open it anew.
                    Connection.Close();
                }
            }
        }
        #endregion
    }
}
