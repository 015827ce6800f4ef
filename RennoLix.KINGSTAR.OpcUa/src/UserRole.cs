namespace RennoLix.KINGSTAR.OpcUa
{
    /// <summary>
    /// 用户权限
    /// </summary>
    public enum UserRole
    {
        /// <summary>
        /// 本地
        /// </summary>
        Local = 0,
        /// <summary>
        /// 匿名
        /// </summary>
        Anonymous,
        /// <summary>
        /// API
        /// </summary>
        Api,
        /// <summary>
        /// Hmi Role
        /// </summary>
        Hmi,
        /// <summary>
        /// Full
        /// </summary>
        Full
    }
}
