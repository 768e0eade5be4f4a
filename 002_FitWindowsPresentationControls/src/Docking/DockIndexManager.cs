using System.Collections;
using System.Collections.Generic;
using System.Windows;

namespace Fit.Windows.Presentation.Controls.Docking
{
    /// <summary>
    /// Place of one docked pane: its sequence, its order among the panes from the outside in, and
    /// its size.
    /// </summary>
    public class OrderItem
    {
        public int Sequence { get; set; }

        public int Order { get; set; }

        public Size Size { get; set; }

        public OrderItem(int sequence, int order)
        {
            this.Sequence = sequence;
            this.Order = order;
        }
    }

    /// <summary>
    /// The order items of the docked panes, looked up by sequence. Adding an item whose sequence
    /// is already held replaces the old one.
    /// </summary>
    public class DockIndexManager : IEnumerable<OrderItem>
    {
        private readonly List<OrderItem> items = new List<OrderItem>();

        /// <summary>
        /// The item with this sequence, or null.
        /// </summary>
        public OrderItem this[int sequence]
        {
            get { return this.items.Find(item => item.Sequence == sequence); }
        }

        public void Add(OrderItem item)
        {
            int index = this.items.FindIndex(held => held.Sequence == item.Sequence);
            if (index == -1)
            {
                this.items.Add(item);
            }
            else
            {
                this.items[index] = item;
            }
        }

        public void Clear()
        {
            this.items.Clear();
        }

        public IEnumerator<OrderItem> GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
