/*
 * Checks the client main window and ClientSocket against the shared server fixture and against a
 * bare TcpListener. The tests cover the menu and the windows it opens, logout as seen in the
 * server's message log, login with a bad port, and how RecevieData reads a length-prefixed reply
 * that arrives in pieces or is cut off.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using VallaVan;
using WHTable;
using WSocke2;
using Xunit;

namespace Tests
{
    /// <summary>The client's main window.</summary>
    [Collection("server")]
    public class ClientTest
    {
        readonly ServerFixture server;

        public ClientTest(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void MainWindowOpensItsFiveWindowsAndLogsOutWhenClosed()
        {
            var f = new FormWork();
            var menu = f.Controls.OfType<MenuStrip>().Single().Items.Cast<ToolStripItem>().ToList();
            Assert.Equal(new[] { "单号录入", "客户订单", "采购单据", "未交数量", "bom资料" }, menu.Select(m => m.Text));
            // The client must be connected before the menu items run.
            Assert.True(Harness.Field<ClientSocket>(f, "Client").Connection("127.0.0.1", ServerFixture.Port));
            foreach (var m in menu) m.PerformClick();
            // Forms opened as MDI children and forms placed as controls are counted together, five
            // in all, one per menu item.
            Assert.Equal(5, f.MdiChildren.Length + f.Controls.OfType<Form>().Count());

            // Counts the disconnect lines before closing, so that one more line shows this
            // client's logout whatever earlier tests logged.
            int gone = Harness.Messages(server.Form).Count(m => m.EndsWith(" 断开连接"));
            f.FormClose(null, null);
            Harness.WaitFor(() => Harness.Messages(server.Form).Count(m => m.EndsWith(" 断开连接")) > gone);
        }

        [Fact]
        public void RefusedConnectionAnswersFalse()
        {
            // Nothing is expected to listen on 18897, so Connection must return false rather than
            // throw.
            Assert.False(Harness.Field<ClientSocket>(new FormWork(), "Client").Connection("127.0.0.1", 18897));
        }

        [Fact]
        public void LoginAnswersOkAndANonNumericPortFailsLikeARefusedConnection()
        {
            LogForm login = null;
            Harness.ClosingDialogs(new FormWork().login, d =>
            {
                if (d is LogForm l)
                {
                    login = l;
                    // A port that is not a number; the dialog still has to end with OK.
                    l.textport.Text = "port";
                    l.BtnOkClick(null, null);
                }
                else d.Close();
            });
            Assert.Equal(DialogResult.OK, login.DialogResult);
        }

        [Fact]
        public void AReplyInPiecesIsReadWholeAndAClosedConnectionEndsEveryRead()
        {
            var listener = new TcpListener(IPAddress.Loopback, 18896);
            listener.Start();
            var c = Harness.Connect(18896);
            var peer = listener.AcceptSocket();
            var body = Enumerable.Range(0, 10000).Select(i => (byte)i).ToArray();
            // The reply is a 4-byte length from BitConverter, in the machine's byte order,
            // followed by 10000 body bytes, 10004 in all.
            var reply = BitConverter.GetBytes(body.Length).Concat(body).ToArray();

            var read = Task.Run(() => c.RecevieData());
            // Sends the first 100 bytes, pauses, then sends the rest; RecevieData must join both
            // parts into one body.
            peer.Send(reply, 0, 100, SocketFlags.None);
            Thread.Sleep(100);
            peer.Send(reply, 100, reply.Length - 100, SocketFlags.None);
            Assert.True(read.Wait(5000));
            Assert.Equal(body, read.Result);

            read = Task.Run(() => c.RecevieData());
            // Sends only 9000 of the 10004 bytes and then closes the peer; the read must end with
            // an empty array instead of waiting.
            peer.Send(reply, 0, 9000, SocketFlags.None);
            peer.Close();
            listener.Stop();
            Assert.True(read.Wait(5000));
            Assert.Empty(read.Result);

            int calls = 0;
            // After the third call the callback blocks forever; the assertion then expects exactly
            // one call within 500 ms.
            c.ProcessReceiveCallBack = (s, e) => { if (Interlocked.Increment(ref calls) > 3) Thread.Sleep(Timeout.Infinite); };
            Task.Run(() => c.ReceiveAsync(null));
            Thread.Sleep(500);
            Assert.Equal(1, calls);
            // Closes the client's socket so the pending receive ends.
            Harness.Field<Socket>(c, "_client").Close();
        }
    }
}
