using System.Collections.Generic;

namespace Zaltetec.Monitoring.View.HWChannel
{
    /// <summary>
    /// 树形结构的适配接口（LINQ to Tree）：取子节点和父节点
    /// </summary>
    public interface ILinqTree<T>
    {
        IEnumerable<T> Children();

        T Parent { get; }
    }
}
