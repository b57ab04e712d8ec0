/*
 * Display variant of WHTree that uses a 12-point font and adds each row's qty to the node text.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace VallaVan
{
    public class WHTreeShow:WHTree
    {
        public WHTreeShow(TreeView tv) : base(tv)
        {
            Font font = new Font(tv.Font.FontFamily, 12);
            tv.Font = font;
        }

        public override TreeNode GetNode(Dictionary<string, object> row)
        {
            TreeNode node = new TreeNode();

            // Rows must also carry a qty key.
            string txt = row["code"].ToString()+"     " +row["name"].ToString()+"     "+row["specs"].ToString()+"      用量："+row["qty"].ToString();
                        
            node.Text = txt;

            node.Tag = row;

            return node;
        }
    }
}
