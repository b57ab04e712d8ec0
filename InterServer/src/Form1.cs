using System;
using System.Linq;
using System.Windows.Forms;
using DataSql;
using WSocke2;

namespace InterServer
{
    public partial class Form1 : Form
    {
        Server _ServerScoke { get; set; }
        ServiceBase _Sql { get; set; }
        DataBridge _databrige { get; set; }
        SocketStatu serverstop { get; set; }

        public Form1()
        {
            InitializeComponent();
            Init();
        }

        public void Init()
        {
            serverstop  = SocketStatu.ServerNonRun;
            this.StartPosition=FormStartPosition.CenterScreen;
            this.textBoxPort.Text = "8899";
            _ServerScoke = new Server(CallMessage, CallWork);
            buttonStart.Click += ButtonStartClick;
            buttonStart.Select();
            buttonstop.Click += ButtonStopClick;
            this.FormClosing += FormClosingClick;
            string connectstring = System.Configuration.ConfigurationManager.ConnectionStrings["sd"].ConnectionString;

            _Sql = new ServiceBase("sd");
            _databrige = new DataBridge(_Sql);
            SizeChanged += SizeChangedClick;
        }
        public void SizeChangedClick(object sender,EventArgs e)
        {

            this.listBoxMs.Width = this.Width - 42;
            this.listBoxMs.Height = this.Height - 95;
        }

        public void ButtonStartClick(object sender, EventArgs e)
        {
            int port;
            if (!int.TryParse(this.textBoxPort.Text, out port))
            {
                CallMessage("端口错误");
                return;
            }
            _ServerScoke.Start(port);
            serverstop = SocketStatu.ServerAlreadRun;
        }
        public void ButtonStopClick(object sender, EventArgs e)
        {
            _ServerScoke.CloseServer();
            CallMessage("服务停止！");
            serverstop = SocketStatu.ServerClose;
        }
        public void FormClosingClick(object sender ,FormClosingEventArgs e)
        {
            if (serverstop == SocketStatu.ServerAlreadRun)
            {
               MessageBox.Show("请先停止服务");
                e.Cancel = true;
            }
        }
        public void CallMessage(string ms)
        {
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
            if (buffer.Length == 0)
            {
                _ServerScoke.CloseClient(sc);
                return;
            }
            //所有客户共用一个数据桥和一个数据库连接，一次只处理一条消息
            lock (_databrige)
            {
                _databrige.SetServiceClient(sc);
                switch (mh.MessageId)
                {
                    case (int)MessageFlg.Seach:
                        _databrige.ExecSeach(buffer);
                        break;
                    case (int)MessageFlg.SearchProduce:
                        _databrige.ExecSearchProduce(buffer);
                        break;
                    case (int)MessageFlg.Update:
                        _databrige.ExecUpudate(buffer, true);
                        break;
                    case (int)MessageFlg.Additem:
                        _databrige.ExecAdditem(buffer);
                        break;
                    case (int)MessageFlg.Delitem:
                        _databrige.ExecDelitem(buffer);
                        break;
                    case (int)MessageFlg.Produce:
                        _databrige.ExecProduce(buffer);
                        break;
                    case (int)MessageFlg.Produces:
                        _databrige.ExecProduces(buffer);
                        break;
                    case (int)MessageFlg.Changes:
                        _databrige.SaveChanges(buffer);
                        break;
                    case (int)MessageFlg.extendmaterial:
                        _databrige.ExtendMaterial(buffer);
                        break;
                    case (int)MessageFlg.upbom:
                        _databrige.UpBom(buffer, mh.Checksum);
                        break;
                    case (int)MessageFlg.closeflg:
                        _ServerScoke.CloseClient(sc);
                        return;
                    default:
                        break;
                }
            }
            sc.ReceiveAsync();
        }
    }
}
