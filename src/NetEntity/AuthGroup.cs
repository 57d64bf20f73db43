/*
 * Permission groups with the values 0 to 3 in declaration order.
 */
namespace Zaltetec.Monitoring.View.NetEntity
{
    /// <summary>
    /// 用户权限组
    /// </summary>
    public enum AuthGroup
    {
        Common,
        Super,
        Senior,
        Admin
    }
}
