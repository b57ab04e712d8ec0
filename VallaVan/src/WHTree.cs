/*
 * Builds a TreeView from flat BOM rows and reports clicks on its nodes. Each node carries its row
 * dictionary in Tag. LoadTree makes the first row the root and hangs each later row under the node
 * whose autoid equals its parentid, and the click handlers and GetBomParentRow read those tags
 * back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace VallaVan
{
    /// <summary>
    /// 构件树需要返回的字段 autoid,parentid,code,name,specs
    /// </summary>
    public class WHTree
    {
        private TreeView Tree { get; set; }

        public WHTree(TreeView tv)
        {
            Tree = tv;
        }

        /// <summary>
        /// Passes the clicked node's Tag without conversion.
        /// </summary>
        public void SetNodeClick(Action<object> cb)
        {
            Tree.NodeMouseClick += new TreeNodeMouseClickEventHandler((sender, e) =>
            {
                cb(e.Node.Tag);
            });
        }

        public void SetNodeClick(Action<Dictionary<string, object>, List<Dictionary<string,object>>> cb)
        {
            Tree.NodeMouseClick += new TreeNodeMouseClickEventHandler((sender, e) =>
            {
                // Only direct children are collected; a leaf gives an empty list, never null.
                List<Dictionary<string, object>> l = new List<Dictionary<string, object>>();

                if (e.Node.Nodes.Count>0)
                {
                    foreach (TreeNode item in e.Node.Nodes)
                    {
                        l.Add(item.Tag as Dictionary<string, object>);
                    }
                }

                cb(e.Node.Tag as Dictionary<string,object>,l);
            });
        }

        /// <summary>
        /// ld must hold at least one row. A row is placed only if its parent was added earlier:
        /// with A autoid 1, B autoid 2 parentid 1, and C parentid 2, B goes under A and C under B,
        /// while a row whose parent comes later is dropped.
        /// </summary>
        public void LoadTree(List<Dictionary<string, object>> ld)
        {
            Tree.Nodes.Clear();

            TreeNode pnode = GetNode(ld[0]);
            Tree.Nodes.Add(pnode);

            for (int i = 1; i < ld.Count; i++)
            {
                TreeNode node = GetNode(ld[i]);
                AddTreeNode(pnode, node);
            }

            Tree.ExpandAll();
        }

        /// <summary>
        /// Depth-first search: it tests this node, then its following siblings, then its first
        /// child, whose own sibling recursion covers the rest of that level.
        /// </summary>
        public bool AddTreeNode(TreeNode treenode, TreeNode childnode)
        {

            if (IsChild(treenode.Tag, childnode.Tag))
            {
                treenode.Nodes.Add(childnode);
                return true;
            }

            bool flg = false;
            if (treenode.NextNode!=null)
            {
                flg= AddTreeNode(treenode.NextNode, childnode);
                if (flg)
                {
                    return flg;
                }
            }       

            if (treenode.Nodes.Count!=0)
            {               
                flg= AddTreeNode(treenode.Nodes[0], childnode);
                return flg;
            }

            return flg;

        }

        public virtual TreeNode GetNode(Dictionary<string, object> row)
        {
            TreeNode node = new TreeNode();
            // Rows need code, name and specs keys.
            node.Text = row["code"].ToString() + "  " + row["name"].ToString() + "  " + row["specs"].ToString();

            node.Tag = row;

            return node;
        }


        private bool IsChild(object a,object b)
        {
            Dictionary<string, object> rowa = a as Dictionary<string, object>;
            Dictionary<string, object> rowb = b as Dictionary<string, object>;

            // autoid and parentid must be integer text for int.Parse.
            if (int.Parse(rowa["autoid"].ToString()) == int.Parse(rowb["parentid"].ToString()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The first top-level node stands for the whole BOM; the result is null when the tree is
        /// empty.
        /// </summary>
        public Dictionary<string, object> GetBomParentRow()
        {
            if (Tree.Nodes.Count!=0)
            {
                return Tree.Nodes[0].Tag as Dictionary<string, object>;
            }

            return null;
        }

        public void ClearTreeData()
        {
            Tree.Nodes.Clear();
        }

    }
}
