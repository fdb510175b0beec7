namespace Obtanix.Data.Configuration
{
    /// <summary>
    /// 表配置
    /// </summary>
    public interface ITablesConfig
    {
        /// <summary>
        /// 数据库连接字符串配置名
        /// </summary>
        string ConnStrName { get; }

        /// <summary>
        /// 表名前缀
        /// </summary>
        string TablePrefix { get; }

        /// <summary>
        /// 默认架构名称
        /// </summary>
        string Schema { get; }
    }
}
