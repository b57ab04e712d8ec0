using System.Linq;
using System.Windows.Forms;
using VallaVan;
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
            Assert.True(Harness.Field<ClientSocket>(f, "Client").Connection("127.0.0.1", ServerFixture.Port));
            foreach (var m in menu) m.PerformClick();
            Assert.Equal(5, f.MdiChildren.Length + f.Controls.OfType<Form>().Count());

            int gone = Harness.Messages(server.Form).Count(m => m.EndsWith(" 断开连接"));
            f.FormClose(null, null);
            Harness.WaitFor(() => Harness.Messages(server.Form).Count(m => m.EndsWith(" 断开连接")) > gone);
        }

        [Fact]
        public void RefusedConnectionAnswersFalse()
        {
            Assert.False(Harness.Field<ClientSocket>(new FormWork(), "Client").Connection("127.0.0.1", 18897));
        }
    }
}
