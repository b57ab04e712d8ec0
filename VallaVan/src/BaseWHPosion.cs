/*
 * Lays controls out in rows, where each row is a linked list of ControlPropetry wrappers. Adding
 * an item to a row also adds its control to the ControlCollection given to the constructor. AddRow
 * returns the row index that AddRowItem expects. SetControlLocation places a row's first control
 * at a point and chains each later control from its predecessor's right edge plus its own offsets.
 * ControlPropetry carries the per-control offsets and chainable size and offset setters.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace VallaVan
{
    /// <summary>
    /// 封装一联结点的操作
    /// </summary>
    public class ControlPosion
    {
        private Control.ControlCollection _Controls { get; set; }
        /// <summary>
        /// One linked list per row; the list index is the row index returned by AddRow, and node
        /// order is the left-to-right layout order.
        /// </summary>
        private List<LinkedList<ControlPropetry>> _LLink { get; set; }
        public ControlPosion(Control.ControlCollection controls)
        {
            _Controls = controls;
            _LLink = new List<LinkedList<ControlPropetry>>();
        }
        public ControlPropetry GetControlPropetry(int row, int column)
        {
            // A row out of range throws; a column out of range makes GetIndexNode return null, so
            // .Value throws NullReferenceException.
            return GetIndexNode(_LLink[row], column).Value;
        }
        /// <summary>
        /// 新建一行
        /// </summary>
        /// <returns>开始行</returns>
        public int AddRow()
        {
            _LLink.Add(new LinkedList<ControlPropetry>());
            // The index of the new row, for example 0 after the first call.
            return _LLink.Count - 1;
        }
        /// <summary>
        /// 添加控制点
        /// </summary>
        /// <param name="index">行索引</param>
        /// <param name="cp">控件属性</param>
        /// <returns></returns>
        public ControlPropetry AddRowItem(int index, ControlPropetry cp)
        {
            // For a row that does not exist yet, null is returned and the control is not added to
            // the collection.
            if (index >= _LLink.Count)
            {
                return null;
            }
            if (_LLink[index].Count == 0)
            {
                _LLink[index].AddFirst(cp);
            }
            else
            {
                _LLink[index].AddLast(cp);
            }
            // This is the one place that adds a control to the collection, so a ControlPropetry
            // must go through AddRowItem to appear.
            _Controls.Add(cp._Control);
            return cp;
        }
        /// <summary>
        /// 交换两个点的位置
        /// 行索引0开始
        /// </summary>
        /// <param name="r1">行1</param>
        /// <param name="c1">列1</param>
        /// <param name="r2">行2</param>
        /// <param name="c2">列2</param>
        public void SwapPositions(int r1, int c1, int r2, int c2)
        {
            // All bounds are checked before any lookup, so an out-of-range position leaves both
            // rows unchanged.
            if (r1 >= _LLink.Count || c1 >= _LLink[r1].Count || r2 >= _LLink.Count || c2 >= _LLink[r2].Count) {
                return;
            }
            LinkedListNode<ControlPropetry> node1 = GetIndexNode(_LLink[r1], c1);
            LinkedListNode<ControlPropetry> node2 = GetIndexNode(_LLink[r2], c2);
            // The displayed locations are exchanged first and the list nodes afterwards, so a
            // later SetControlLocation lays out both rows from the new order.
            Point p = node1.Value._Control.Location;
            Point rp = node2.Value._Control.Location;
            node1.Value._Control.Location = rp;//交换点
            node2.Value._Control.Location = p;

            // Each value is inserted before the other's old node, and that node is then removed;
            // for example, swapping (0,1) with (1,0) puts row 0's second control at the head of
            // row 1.
            _LLink[r1].AddBefore(node1,node2.Value);//控制链交换
            _LLink[r1].Remove(node1);
            _LLink[r2].AddBefore(node2, node1.Value);
            _LLink[r2].Remove(node2);

        }
        /// <summary>
        /// 更新某一行控制点的坐标
        /// </summary>
        /// <param name="row"></param>
        /// <param name="p"></param>
        public void SetControlLocation(int row,Point p)
        {
            
            // Only the first node takes the given X; each later node takes its X from its
            // predecessor, so the controls in a row sit side by side.
            LinkedListNode<ControlPropetry> node = _LLink[row].First;
            if (node == null)
            {
                return;
            }
            node.Value.SetLeftUpPoint(p);
            UpdateNextNodePosion(node.Next,p.Y);
        }
        /// <summary>
        /// 根据原来的坐标
        /// </summary>
        /// <param name="node"></param>
        private void UpdateNextNodePosion(LinkedListNode<ControlPropetry> node,int y)
        {
            if (node == null)
            {
                return;
            }
            // Previous is never null here because the recursion starts at First.Next, and only X
            // is used from GetRightUpPoint. For example, a previous control at X 12 with width 80
            // and this node's offset 2 gives X 94.
            Point p = node.Previous.Value.GetRightUpPoint();
            node.Value.SetLeftUpPoint(new Point(p.X, y));
            // The recursion uses one call per remaining control and ends at the list's end.
            UpdateNextNodePosion(node.Next,y);
        }
        /// <summary>
        /// 获取指定下标的链表位置
        /// </summary>
        /// <param name="lk"></param>
        /// <param name="c"></param>
        /// <returns></returns>
        private LinkedListNode<ControlPropetry> GetIndexNode(LinkedList<ControlPropetry> lk,int index)
        {
            // Walks from the head: index 0 returns the first node, index n the node reached after
            // n steps, and a negative index or one at or past the count returns null.
            LinkedListNode<ControlPropetry> node;
            node = lk.First;
            int i = 1;
            while (node != null)
            {
                if (index == 0)
                {
                    return node;
                }
                node = node.Next;
                if (index == i)
                {
                    return node;
                }
                i++;
            }
            return null;
        }
    }


    /// <summary>
    /// 控制器属性封装
    /// </summary>
    public class ControlPropetry
    {
        public Control _Control { get; private set; }
        private Point _LeftUpPoint { get; set; }//左上角坐标 用控制容器的位置
        /// <summary>
        /// Added to Y in SetLeftUpPoint; it defaults to 0.
        /// </summary>
        private int _VerticalDirectionOffset { get; set; }//垂直方向补偿
        private int _HorizontalDirectionOffset { get; set; }//横向方向补偿
        private int LeftSpacing { get; set; }
        public ControlPropetry(Control control,string text="")
        {
            // The default of 2 leaves a 2-pixel gap before each control.
            _HorizontalDirectionOffset = 2;//默认偏移
            _VerticalDirectionOffset = 0;
            _Control = control;
            // Text is always overwritten, so a control's own text becomes "" when no text is
            // passed.
            _Control.Text = text;

        }
        /// <summary>
        /// The setters return this so calls can be chained, for example new
        /// ControlPropetry(c).SetWidth(80).SetHorOffset(4).
        /// </summary>
        public ControlPropetry SetWidth(int w)
        {
            _Control.Width = w;
            return this;
        }
        public ControlPropetry SetHeight(int h)
        {
            _Control.Height = h;
            return this;
        }
        public ControlPropetry SetVerOffset(int ver)
        {
            _VerticalDirectionOffset = ver;
            return this;
        }
        public ControlPropetry SetHorOffset(int hor)
        {
            _HorizontalDirectionOffset = hor;
            return this;
        }
        /// <summary>
        /// 设置控件坐标
        /// </summary>
        /// <param name="p"></param>
        public void SetLeftUpPoint(Point p)
        {
            // The offsets shift the control away from the given point; with the defaults, the
            // point (10,20) places the control at (12,20).
            _Control.Location = new Point(p.X+ _HorizontalDirectionOffset, p.Y+ _VerticalDirectionOffset);
        }
        /// <summary>
        /// 获取这个控件的右上角坐标，
        /// 因为默认这个控件是左上角控制
        /// </summary>
        /// <returns></returns>
        public Point GetRightUpPoint()
        {
            // This is the bare right edge; the next control's own offset is added in
            // SetLeftUpPoint. Y is returned as 0, and callers supply their own.
            return new Point(_Control.Location.X+ _Control.Width, 0);
        }
    }
}
