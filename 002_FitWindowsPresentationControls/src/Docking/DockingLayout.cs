using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Fit.Windows.Presentation.Controls.Docking
{
    /// <summary>
    /// Docking布局信息
    /// </summary>
    public class DockingLayout : DependencyObject
    {
        /// <summary>
        /// GET SET Dock泊靠位置
        /// </summary>
        public Dock Dock { get; set; }
        /// <summary>
        /// GET 泊靠树状路径集合
        /// </summary>
        public List<Dock> DockPath { get; private set; }
        /// <summary>
        /// GET SET 当前状态
        /// </summary>
        public DockingType DockingType { get; set; }
        /// <summary>
        /// GET SET 窗体位置
        /// </summary>
        public Point Location { get; set; }
        /// <summary>
        /// GET SET 窗体大小
        /// </summary>
        public Size Size { get; set; }
        /// <summary>
        /// GET SET 序列
        /// </summary>
        public int Sequence { get; set; }
        /// <summary>
        /// GET SET 页面位置
        /// </summary>
        public int TabIndex { get; set; }
        /// <summary>
        /// GET SET 所属组，用于恢复时处理
        /// </summary>
        public int TabGroupIndex { get; set; }
        /// <summary>
        /// GET SET 是否显示
        /// </summary>
        public bool Show { get; set; }
        /// <summary>
        /// 构造函数设置新的序列号的值
        /// </summary>
        public DockingLayout()
        {
            // A Sequence of -1 means no sequence has been assigned yet.
            Sequence = -1;
            // DockPath has a private setter, so it is never null and callers change it in place.
            DockPath = new List<Dock>();
        }
        /// <summary>
        /// ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var path = String.Empty;
            foreach (var item in DockPath)
                path += item + ",";
            // Index 2 in the format is never used, so the null argument at that position is
            // skipped; DockPath is written as a comma-separated list with a trailing comma.
            return String.Format(" Sequence {0} \n Dock {1} \n DockingType {3} \n DockPath {4} \n Location {5} \n Size {6} \n Show {7}",
                Sequence, Dock, null, DockingType, path, Location, Size, Show);
        }


    }
}
