/*
 * Small login dialog that asks for a server address and port. The fields are laid out in
 * ControlPosion rows. The OK button copies both texts into addr and port and then sets
 * DialogResult to OK, and a caller reads those properties after the dialog closes with OK.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace WHTable
{
    public class LogForm : Form
    {
        private VallaVan.ControlPosion _ConPos { get; set; }

        private Label LabelIp = new Label();
        public TextBox textip = new TextBox();

        private Label labelport = new Label();
        public TextBox textport = new TextBox();

        private Button BtnOk = new Button();
        private Button BtnQuit = new Button();

        public string port { get; set; }
        public string addr { get; set; }

        public LogForm()
        {
            StartPosition = FormStartPosition.CenterScreen;
            Width = 250;
            Height = 165;

            // Rows are positioned by the index AddRow returns; in each field row, item 0 is the
            // label and item 1 the text box.
            _ConPos = new VallaVan.ControlPosion(this.Controls);
            int rindex;

            rindex = _ConPos.AddRow();
            _ConPos.AddRowItem(rindex, new VallaVan.ControlPropetry(LabelIp, "服务器地址:"));
            // The text boxes start with default values that the user may edit.
            _ConPos.AddRowItem(rindex, new VallaVan.ControlPropetry(textip, "127.0.0.1"));

            _ConPos.GetControlPropetry(rindex, 0).SetWidth(75).SetVerOffset(3);
            _ConPos.GetControlPropetry(rindex, 1).SetWidth(90);

            rindex = _ConPos.AddRow();

            _ConPos.AddRowItem(rindex, new VallaVan.ControlPropetry(labelport, "服务器端口:"));
            _ConPos.AddRowItem(rindex, new VallaVan.ControlPropetry(textport, "8899"));

            _ConPos.GetControlPropetry(rindex, 0).SetWidth(75).SetVerOffset(3);
            _ConPos.GetControlPropetry(rindex, 1).SetWidth(90);


            rindex = _ConPos.AddRow();

            _ConPos.AddRowItem(rindex, new VallaVan.ControlPropetry(BtnOk, "登录"));
            _ConPos.AddRowItem(rindex, new VallaVan.ControlPropetry(BtnQuit, "退出"));

            // Row 2 holds both buttons and starts a little further right than the field rows.
            _ConPos.SetControlLocation(0, new Point(20, 5));
            _ConPos.SetControlLocation(1, new Point(20, 35));
            _ConPos.SetControlLocation(2, new Point(30, 70));

            BtnOk.Click += new System.EventHandler(BtnOkClick);
            BtnQuit.Click += new System.EventHandler(BtnQuitClick);
            FormClosing += new FormClosingEventHandler(FormClosingClick);
            // Gives the OK button the initial focus.
            BtnOk.Select();
        }

        /// <summary>
        /// Any close other than the one BtnOkClick starts with OK sets Cancel.
        /// </summary>
        public void FormClosingClick(object sender, EventArgs e)
        {
            if (DialogResult != DialogResult.OK) DialogResult = DialogResult.Cancel;
        }

        public void BtnOkClick(object sender, EventArgs e)
        {
            // The values are copied before DialogResult is set, because setting it closes a modal
            // dialog.
            port = this.textport.Text;
            addr = this.textip.Text;
            DialogResult = DialogResult.OK;
        }

        public void BtnQuitClick(object sender, EventArgs e)
        {
            // Closes with Cancel, and addr and port keep their previous values.
            DialogResult = DialogResult.Cancel;
        }

    }
}
