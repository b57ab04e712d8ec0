/*
 * Binds head row keys to form controls so a row dictionary can be shown in text boxes, read back
 * as a row of strings, or blanked.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace VallaVan
{
    public class WHHead
    {
        private Dictionary<string, Control> Cols { get; set; }


        public WHHead()
        {
            Cols = new Dictionary<string, Control>();
        }

        public void AddHead(string rowname,Control col)
        {
            // Each key may be registered once; Dictionary.Add throws on a duplicate.
            Cols.Add(rowname,col);
        }

        public void LoadHeadVal(Dictionary<string,object> rows)
        {
            foreach (KeyValuePair<string, Control> item in Cols)
            {
                // Controls whose key is missing from the row are blanked, so a partial row clears
                // old values; a present value must not be null.
                if (rows.ContainsKey(item.Key))
                {
                    item.Value.Text = rows[item.Key].ToString();
                }
                else
                {
                    item.Value.Text = "";
                }
                        
            }
        }

        public Dictionary<string,object> GetHeadRow()
        {
            Dictionary<string, object> data = new Dictionary<string, object>();

            foreach (KeyValuePair<string, Control> item in Cols)
            {
                // Values come back as the controls' text, so numbers such as autoid are strings.
                data.Add(item.Key, item.Value.Text);
            }

            return data;
        }

        public void ClearHeadData()
        {
            foreach (KeyValuePair<string, Control> item in Cols)
            {
                item.Value.Text = "";
            }
        }
    }
}
