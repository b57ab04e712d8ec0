/*
 * Drives the server form end to end on one fixed port: start it, connect, disconnect and reconnect
 * a client, stop it and check that connecting fails, then restart and send a query. Each step
 * waits on text the form logs.
 */
using System.Linq;
using DataSql;
using InterServer;
using WSocke2;
using Xunit;

namespace Tests
{
    public class ServerTest
    {
        [Fact]
        public void StartsServesAClientStopsAndStartsAgain()
        {
            var f = new Form1();
            f.Controls["textBoxPort"].Text = "18898";
            f.ButtonStartClick(null, null);
            Harness.WaitFor(() => Harness.Messages(f).Contains("服务器启动成功!"));
            var client = Harness.Connect(18898);
            Harness.WaitFor(() => Harness.Messages(f).Any(m => m.StartsWith(" ip: 127.0.0.1 端口: ")));
            client.CloseClient();
            Harness.WaitFor(() => Harness.Messages(f).Any(m => m.EndsWith(" 断开连接")));
            Harness.Connect(18898);
            // The first connection's entry stays in the log, so a count of two marks the
            // reconnect.
            Harness.WaitFor(() => Harness.Messages(f).Count(m => m.StartsWith(" ip: ")) == 2);
            f.ButtonStopClick(null, null);
            Assert.Equal("服务停止！", Harness.Messages(f)[0]);
            // A false result from this connection attempt shows the listener is closed after stop.
            Assert.False(new ClientSocket { MsCallBack = ms => { } }.Connection("127.0.0.1", 18898));

            f.ButtonStartClick(null, null);
            // The earlier start message remains, so only a second copy proves the restart.
            Harness.WaitFor(() => Harness.Messages(f).Count(m => m == "服务器启动成功!") == 2);
            client = Harness.Connect(18898);
            var q = new Conventor().CParamQueryByte(ParamQuery.Instance().From("l_goods"));
            Assert.NotNull(new Conventor().CBytesListDynamic(Harness.Request(client, MessageFlg.Seach, q)));
            client.CloseClient();
            f.ButtonStopClick(null, null);
        }
    }
}
