/*
 * Main MDI window. It builds a menu strip whose items open child windows, shows a login dialog
 * when it loads, and connects one shared ClientSocket that every child window receives. Each menu
 * handler uses the item's text as a key into DicChildForm, so a window is built on its first click
 * and only re-shown after that. Closing the main window closes the socket and then runs
 * closeaction if one is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using WSocke2;
using DataSql;
using WHTable;

namespace VallaVan
{
    public partial class FormWork : Form
    {
        MenuStrip MainMenu { get; set; }

        ClientSocket Client { get; set; }
        //关闭事件
        public Action closeaction { get; set; }
        /// <summary>
        /// Cache of child windows keyed by menu text. Entries are never removed here, so later
        /// clicks reuse the first instance.
        /// </summary>
        Dictionary<string, ITable> DicChildForm = new Dictionary<string, ITable>();

        public FormWork()
        {
            // InitializeComponent runs first, so the size set below overrides the designer's size.
            InitializeComponent();
            this.StartPosition = FormStartPosition.CenterScreen;
            this.IsMdiContainer = true;
            MainMenu = new MenuStrip();
            Controls.Add(MainMenu);

            // Menu items only store their handlers here. Client is created below, and the handlers
            // read it only when an item is clicked.
            InitControls();
            this.Width = 1100;
            this.Height = 800;
            Client = new ClientSocket();
            // Messages handed to MsCallBack are written to the console.
            Client.MsCallBack = Console.WriteLine;
            FormClosing += FormClose;
            // Login runs on Load rather than in the constructor, so the window already exists and
            // can be closed if the connection fails.
            Load += this.LoadEvent;
        }

        public void LoadEvent(object sender, EventArgs e)
        {
            login();
        }

        public void login()
        {
            LogForm ff = new LogForm();
            // The dialog is modal, so nothing below runs until it closes. After that only its addr
            // and port values are read.
            ff.ShowDialog();

            int port;
            // A non-numeric port fails like an empty one.
            if (!string.IsNullOrEmpty(ff.port) && !string.IsNullOrEmpty(ff.addr) && int.TryParse(ff.port, out port))
            {
                // On a failed connection the main window closes, which also fires FormClose and so
                // CloseClient.
                if (!Client.Connection(ff.addr, port))
                {
                    MessageBox.Show("连接失败");
                    this.Close();
                }
            }
            else
            {
                MessageBox.Show("连接失败");
                this.Close();
            }

        }

        public void InitControls()
        {
            AddMainMenu("单号录入", this.OrderBillcodeClick);
            AddMainMenu("客户订单", this.OrderClick);
            AddMainMenu("采购单据", this.MaterialClick);
            AddMainMenu("未交数量", this.StoreClick);
            AddMainMenu("bom资料", this.BomDataClick);

        }


        //增加一个主菜单
        public void AddMainMenu(string addname, EventHandler action, string parentname = null)
        {
            ToolStripMenuItem m = new ToolStripMenuItem();
            m.Text = addname;
            m.Click += action;
            // Without a parent name the item goes on the top bar. Otherwise it is nested under the
            // first item whose text matches at any depth, and it is dropped when none matches.
            if (parentname == null)
            {
                MainMenu.Items.Add(m);
            }
            else
            {
                ToolStripMenuItem parentitem = GetMenuItem(parentname, MainMenu.Items);
                if (parentitem != null)
                {
                    parentitem.DropDownItems.Add(m);
                }
            }
        }

        public ToolStripMenuItem GetMenuItem(string searchname, ToolStripItemCollection items)
        {
            ToolStripMenuItem b = null;
            // The search is depth-first: each item's own text is tested before its drop-down
            // items, and the first match wins. For example, searching "采购单据" checks "单号录入" and its
            // children, then "客户订单" and its children, and stops on the third top item.
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].Text == searchname)
                {
                    b = items[i] as ToolStripMenuItem;
                    break;
                }
                else
                {
                    b = GetMenuItem(searchname, (items[i] as ToolStripMenuItem).DropDownItems);
                    if (b != null)
                    {
                        break;
                    }
                }
            }
            return b;
        }




        #region 测试
        public void TestClick(object sender, EventArgs e)
        {
            string searchname = (sender as ToolStripMenuItem).Text;
            // Builds the BOM window as well, keyed by the text of whichever item raised the event.
            if (DicChildForm.Keys.Contains(searchname) == false)
            {
                var f = new BomData(this, searchname, this.Client);
                DicChildForm.Add(searchname, f);
                f.Show();

               
            }
            else
            {
                DicChildForm[searchname].Show();
            }
        }
        #endregion

        #region 单号录入


        public void OrderBillcodeClick(object sender, EventArgs e)
        {
            string searchname = (sender as ToolStripMenuItem).Text;
            // The first click builds the window and caches it under the item text. Later clicks
            // call Show on the cached window, which brings it to the front again.
            if (DicChildForm.Keys.Contains(searchname) == false)
            {
                var f = new OrderBillcode(this, searchname, this.Client);
                DicChildForm.Add(searchname, f);
                f.Show();
            }
            else
            {
                DicChildForm[searchname].Show();
            }
        }
        #endregion
        #region 客户订单
        public void OrderClick(object sender, EventArgs e)
        {
            string searchname = (sender as ToolStripMenuItem).Text;
            if (DicChildForm.Keys.Contains(searchname) == false)
            {
                var f = new OrderInsert(this, searchname,this.Client);
                DicChildForm.Add(searchname, f);
                f.Show();
            }
            else
            {
                DicChildForm[searchname].Show();
            }
        }
        #endregion

        #region 材料采购
        public void MaterialClick(object sender, EventArgs e)
        {
            string searchname = (sender as ToolStripMenuItem).Text;
            if (DicChildForm.Keys.Contains(searchname) == false)
            {
                var f = new Material(this, searchname,this.Client);
                DicChildForm.Add(searchname, f);
                f.Show();
            }
            else
            {
                DicChildForm[searchname].Show();
            }
        }
        #endregion


        #region 仓库料数统计
        public void StoreClick(object sender, EventArgs e)
        {
            string searchname = (sender as ToolStripMenuItem).Text;
            if (DicChildForm.Keys.Contains(searchname) == false)
            {
                var f = new StoreMaterial(this, searchname, this.Client);
                DicChildForm.Add(searchname, f);
                f.Show();
            }
            else
            {
                DicChildForm[searchname].Show();
            }
        }
        #endregion

        #region bomdata
        public void BomDataClick(object sender, EventArgs e)
        {
            string searchname = (sender as ToolStripMenuItem).Text;
            if (DicChildForm.Keys.Contains(searchname) == false)
            {
                var f = new BomData(this, searchname, this.Client);
                DicChildForm.Add(searchname, f);
                f.Show();
            }
            else
            {
                DicChildForm[searchname].Show();
            }
        }
        #endregion
        public void FormClose(object sender, EventArgs e)
        {
            // The socket is closed before closeaction runs.
            Client.CloseClient();
            if (closeaction != null)
            {
                closeaction();
            }
        }
    }
}
