namespace Obtanix.Data.Events
{
    /// <summary>
    /// 数据库事件类型
    /// </summary>
    public enum EventType
    { 
        /// <summary>
        /// 正在添加
        /// </summary>
        Adding = 0,
        /// <summary>
        /// 已添加
        /// </summary>
        Added,
        /// <summary>
        /// 更新中
        /// </summary>
        Changing,
        /// <summary>
        /// 已更新
        /// </summary>
        Changed,
        /// <summary>
        /// 删除中
        /// </summary>
        Deleting,
        /// <summary>
        /// 已删除
        /// </summary>
        Deleted
    }
}
