/*
 * Runs a socket server on a port typed by the user, logs status text newest-first in a list box,
 * and sends each received message to one shared DataBridge, chosen by the header's MessageId. Init
 * wires the Server to two callbacks: CallMessage for log text and CallWork for messages.
 * serverstatus records whether the server was started, so the form cannot close while it runs.
 * After handling a message, CallWork calls ReceiveAsync to read the client's next message, unless
 * the client was closed.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DataSql;
using WSocke2;

namespace InterServer
{
    public partial class Form1 : Form
    {
        Server _ServerSocket { get; set; }
        ServiceBase _Sql { get; set; }
        DataBridge _databridge { get; set; }
        SocketStatu serverstatus { get; set; }

        public Form1()
        {
            InitializeComponent();
            Init();
        }

        public void Init()
        {
            serverstatus  = SocketStatu.ServerNonRun;
            this.StartPosition=FormStartPosition.CenterScreen;
            this.textBoxPort.Text = "8899";
            // The server gets two callbacks here, so it must be created before any button can
            // start it.
            _ServerSocket = new Server(CallMessage, CallWork);
            buttonStart.Click += ButtonStartClick;
            buttonStart.Select();
            buttonstop.Click += ButtonStopClick;
            this.FormClosing += FormClosingClick;
            _Sql = new ServiceBase("sd");
            _databridge = new DataBridge(_Sql);
            SizeChanged += SizeChangedClick;
        }
        public void SizeChangedClick(object sender,EventArgs e)
        {

            // The fixed offsets keep the list inside the window; for example, a window 400 wide
            // gives a list 358 wide.
            this.listBoxMs.Width = this.Width - 42;
            this.listBoxMs.Height = this.Height - 95;
        }

        public void ButtonStartClick(object sender, EventArgs e)
        {
            int port;
            // Text that is not a number, such as "88a", only logs an error and leaves serverstatus
            // unchanged.
            if (!int.TryParse(this.textBoxPort.Text, out port))
            {
                CallMessage("端口错误");
                return;
            }
            _ServerSocket.Start(port);
            // From here on, FormClosingClick refuses to close the form.
            serverstatus = SocketStatu.ServerAlreadRun;
        }
        public void ButtonStopClick(object sender, EventArgs e)
        {
            _ServerSocket.CloseServer();
            CallMessage("服务停止！");
            serverstatus = SocketStatu.ServerClose;
        }
        public void FormClosingClick(object sender ,FormClosingEventArgs e)
        {
            if (serverstatus == SocketStatu.ServerAlreadRun)
            {
               MessageBox.Show("请先停止服务");
                // Cancelling the event keeps the form open until the stop button sets ServerClose.
                e.Cancel = true;
            }
        }
        public void CallMessage(string ms)
        {
            // CallMessage can be called from any thread, so off the UI thread it goes through
            // Invoke; inserting at index 0 puts the newest text on top.
            if (this.listBoxMs.InvokeRequired)
            {
                this.listBoxMs.Invoke(new Action(() =>
                {
                    this.listBoxMs.Items.Insert(0, ms);
                }));
            }
            else
            {
                this.listBoxMs.Items.Insert(0, ms);
            }
        }
        public void CallWork(ServerClient sc, MessageHeader mh, byte[] buffer)
        {
            // An empty buffer is treated as a disconnect: the client is closed and the method
            // returns before ReceiveAsync.
            if (buffer.Length == 0)
            {
                _ServerSocket.CloseClient(sc);
                return;
            }
            //所有客户共用一个数据桥和一个数据库连接，一次只处理一条消息
            lock (_databridge)
            {
                _databridge.SetServiceClient(sc);
                switch (mh.MessageId)
                {
                    case (int)MessageFlg.Seach:
                        _databridge.ExecSeach(buffer);
                        break;
                    case (int)MessageFlg.SearchProduce:
                        _databridge.ExecSearchProduce(buffer);
                        break;
                    case (int)MessageFlg.Update:
                        _databridge.ExecUpdate(buffer, true);
                        break;
                    case (int)MessageFlg.Additem:
                        _databridge.ExecAdditem(buffer);
                        break;
                    case (int)MessageFlg.Delitem:
                        _databridge.ExecDelitem(buffer);
                        break;
                    case (int)MessageFlg.Produce:
                        _databridge.ExecProduce(buffer);
                        break;
                    case (int)MessageFlg.Produces:
                        _databridge.ExecProduces(buffer);
                        break;
                    case (int)MessageFlg.Changes:
                        _databridge.SaveChanges(buffer);
                        break;
                    case (int)MessageFlg.extendmaterial:
                        _databridge.ExtendMaterial(buffer);
                        break;
                    case (int)MessageFlg.upbom:
                        // UpBom is the only handler that also gets the header's checksum.
                        _databridge.UpBom(buffer, mh.Checksum);
                        break;
                    case (int)MessageFlg.closeflg:
                        _ServerSocket.CloseClient(sc);
                        // This returns instead of breaking, so no further receive is started for
                        // the closed client.
                        return;
                    default:
                        // Unknown ids are ignored, but the client is still re-armed to receive.
                        break;
                }
            }
            sc.ReceiveAsync();
        }
    }
}
