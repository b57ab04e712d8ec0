using System.Linq;
using InterServer;
using Xunit;

namespace Tests
{
    public class ServerTest
    {
        [Fact]
        public void StartsServesAClientAndStops()
        {
            var f = new Form1();
            f.Controls["textBoxPort"].Text = "18898";
            f.ButtonStartClick(null, null);
            Harness.WaitFor(() => Harness.Messages(f).Contains("服务器启动成功!"));
            var client = Harness.Connect(18898);
            Harness.WaitFor(() => Harness.Messages(f).Any(m => m.StartsWith(" ip: 127.0.0.1 端口: ")));
            client.CloseClient();
            Harness.WaitFor(() => Harness.Messages(f).Any(m => m.EndsWith(" 断开连接")));
            f.ButtonStopClick(null, null);
            Assert.Equal("服务停止！", Harness.Messages(f)[0]);
        }
    }
}
