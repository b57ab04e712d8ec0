/*
 * Starts one server for the whole test collection and gives the tests helpers to reach it and its
 * database. ServerFixture types the port into Form1, clicks Start and polls the form's message
 * list through Messages and WaitFor until the start message shows; Dispose clicks Stop. Tests
 * connect a ClientSocket to that port, build query conditions with Where, reach private controls
 * with Field, and seed or read tables with Sql and One after Clear empties them. Parallel runs are
 * switched off, as every test shares one port and one database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using InterServer;
using Npgsql;
using VallaVan;
using WSocke2;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The server as Form1 starts it, on a port of its own, for every test.</summary>
    public class ServerFixture : IDisposable
    {
        /// <summary>
        /// Default port of Connect, so each test reaches the fixture's server without naming it.
        /// </summary>
        public const int Port = 18899;
        public Form1 Form { get; }

        public ServerFixture()
        {
            Form = new Form1();
            // The port box is filled before the start click, so the start handler sees this port.
            Form.Controls["textBoxPort"].Text = Port.ToString();
            Form.ButtonStartClick(null, null);
            // Polls for up to about five seconds and fails the fixture if the start message never
            // appears.
            Harness.WaitFor(() => Harness.Messages(Form).Contains("服务器启动成功!"));
        }

        public void Dispose()
        {
            Form.ButtonStopClick(null, null);
        }
    }

    /// <summary>
    /// xUnit builds one ServerFixture for all classes tagged with this collection name and disposes
    /// it after the last of them.
    /// </summary>
    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture> { }

    public static class Harness
    {
        static readonly string Cs = System.Configuration.ConfigurationManager.ConnectionStrings["sd"].ConnectionString;

        public static ClientSocket Connect(int port = ServerFixture.Port)
        {
            // The message callback is left empty; Connection's result is asserted so a test fails
            // at once when the server can't be reached.
            var c = new ClientSocket { MsCallBack = ms => { } };
            Assert.True(c.Connection("127.0.0.1", port));
            return c;
        }

        /// <summary>One request as a client sends it; the reply as it reads it.</summary>
        public static byte[] Request(ClientSocket c, MessageFlg id, object body, int checksum = 0)
        {
            // A byte array body is sent as it is; any other object goes through BinaryFormatter
            // first.
            var b = body as byte[] ?? Bytes(body);
            c.SendBuffer(new MessageHeader { MessageId = (int)id, BodyLength = b.Length, Checksum = checksum }, b);
            // For Delitem no reply is read and null is returned; every other id reads the reply
            // bytes.
            return id == MessageFlg.Delitem ? null : c.RecevieData();
        }

        public static byte[] Bytes(object o)
        {
            var ms = new MemoryStream();
            new BinaryFormatter().Serialize(ms, o);
            return ms.ToArray();
        }

        public static T Field<T>(object o, string name)
        {
            // GetField with NonPublic doesn't find private members declared on base classes, so
            // each type up the chain is asked in turn, a field before a property; no match
            // anywhere throws MissingMemberException, and a wrong T throws InvalidCastException.
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
                if (f != null) return (T)f.GetValue(o);
                var p = t.GetProperty(name, BindingFlags.NonPublic | BindingFlags.Instance);
                if (p != null) return (T)p.GetValue(o);
            }
            throw new MissingMemberException(name);
        }

        /// <summary>One search condition, as a window's query boxes give it.</summary>
        public static List<InterFaceQueryData> Where(string name, string condition, string value)
        {
            return new List<InterFaceQueryData> { new QueryDataRow { QueryName = name, QueryCondition = condition, Queryvalue = value } };
        }

        public static List<string> Messages(Form1 f)
        {
            var items = ((ListBox)f.Controls["listBoxMs"]).Items;
            // If the list changes while it is being enumerated, InvalidOperationException is
            // thrown; the copy is retried every 10 ms, and the failure at i = 10 is let through.
            for (int i = 0; ; i++)
            {
                try { return items.Cast<object>().Select(o => o.ToString()).ToList(); }
                catch (InvalidOperationException) when (i < 10) { Thread.Sleep(10); }
            }
        }

        /// <summary>Runs a window's action; each dialog it shows is answered, or closed as a user would close it.</summary>
        public static void ClosingDialogs(Action action, Action<Form> answer = null)
        {
            // A Forms timer ticks on this thread's message loop, which a modal dialog's own loop
            // keeps running, so every 100 ms each open modal form is closed, or passed to answer,
            // while action is blocked.
            var timer = new System.Windows.Forms.Timer { Interval = 100, Enabled = true };
            timer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(answer ?? (f => f.Close()));
            // Disposing stops the timer, so it can't close dialogs of later steps.
            try { action(); } finally { timer.Dispose(); }
        }

        public static void WaitFor(Func<bool> ok)
        {
            // Up to 100 polls 50 ms apart (about five seconds), then one last assert so a timeout
            // fails the test.
            for (int i = 0; i < 100 && !ok(); i++) Thread.Sleep(50);
            Assert.True(ok());
        }

        /// <summary>Runs SQL with its values as parameters @p0, @p1, ….</summary>
        public static List<Dictionary<string, object>> Sql(string sql, params object[] values)
        {
            using (var conn = new NpgsqlConnection(Cs))
            {
                conn.Open();
                var cmd = new NpgsqlCommand(sql, conn);
                // Names p0, p1… match @p0, @p1… in the SQL; each value's .NET type decides its
                // parameter type.
                for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("p" + i, values[i]);
                var rows = new List<Dictionary<string, object>>();
                // Each row becomes a dictionary keyed by column name; two result columns with one
                // name would make ToDictionary throw.
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        rows.Add(Enumerable.Range(0, r.FieldCount).ToDictionary(r.GetName, r.GetValue));
                return rows;
            }
        }

        public static object One(string sql, params object[] values)
        {
            // First column of the first row; with no rows the indexer throws. count(*) comes back
            // as long, hence the 0L and 2L in the tests.
            return Sql(sql, values)[0].Values.First();
        }

        public static void Clear()
        {
            // restart identity resets the serial counters, so seeded rows get autoids 1, 2, 3… in
            // insert order, which tests rely on, e.g. order SO-3 being autoid 3.
            Sql("truncate l_goods, bom, bom_now, wh_ordercode, wh_order, wh_now_order, wh_node_order, wh_material, wh_now_material, p_order, p_orderdetail restart identity");
        }
    }
}
