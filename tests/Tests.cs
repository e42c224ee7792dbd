/*
 * Starts a Python script that serves a SQL database on local port 14330, loaded from the schema
 * and test data scripts, and shares that process across the tests as an xUnit class fixture. The
 * UI tests build a shown Form1, type the server into textBox1, click btn_Connect, and then read
 * listBox1 and dataGridView1 by control name. The other tests call DBWrapper directly. The
 * fixture's constructor blocks until the port accepts connections, and Dispose kills the process.
 */
using System;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace WindowsFormsApplication1.Tests
{
    /// <summary>
    /// Runs stubs/sqlserver.py, the SQL Server stand-in, with src/MVP.sql and tests/data.sql.
    /// </summary>
    public class StandIn : IDisposable
    {
        /// <summary>
        /// Host and port are joined by a comma, as SQL Server expects, and the port must match the
        /// --port passed to the script.
        /// </summary>
        public const string Server = "127.0.0.1,14330";
        private Process process;

        public StandIn()
        {
            // Goes four directories up from the test output directory to the repository root, so
            // the relative script paths resolve.
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
            process = Process.Start(new ProcessStartInfo("python3", "stubs/sqlserver.py --port 14330 src/MVP.sql tests/data.sql")
            {
                WorkingDirectory = root,
                UseShellExecute = false
            });
            // Polls up to 100 times, 100 ms apart, which gives the server about ten seconds to
            // start listening.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    // A completed TCP connect shows the script is listening, and the probe
                    // connection is closed at once.
                    new TcpClient("127.0.0.1", 14330).Close();
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new TimeoutException("stubs/sqlserver.py did not start");
        }

        public void Dispose()
        {
            process.Kill();
        }
    }

    public class Tests : IClassFixture<StandIn>
    {
        /// <summary>
        /// The clicks argument sets how many times Connect is pressed, so a test can check what
        /// repeated connects do.
        /// </summary>
        private static Form1 connectedForm(int clicks)
        {
            Form1 form = new Form1();
            form.Show();
            form.Controls["textBox1"].Text = StandIn.Server;
            for (int i = 0; i < clicks; i++)
                ((Button)form.Controls["btn_Connect"]).PerformClick();
            return form;
        }

        [Fact]
        public void ConnectListsTheElevenTablesOnce()
        {
            // Two clicks check that connecting again does not add the table names a second time.
            using (Form1 form = connectedForm(2))
            {
                Assert.Equal(new[] { "ATTEND", "DISTRIBUTED_ROOM", "EQUIPMENT", "EQUIPMENT_BOOKED", "EXCLUSION_TIME_SET", "MEETING",
                    "PHYSICAL_ROOM", "PREFERENCE_TIME_SET", "ROOM", "ROOM_BOOKED", "USERS" }, ((ListBox)form.Controls["listBox1"]).Items.Cast<string>());
            }
        }

        [Fact]
        public void ConnectToAnAbsentServerShowsAMessage()
        {
            using (Form1 form = new Form1())
            {
                form.Show();
                // Nothing is expected to listen on port 1, so the connect fails.
                form.Controls["textBox1"].Text = "127.0.0.1,1";
                int shown = 0;
                // PerformClick blocks while the modal message is open, so a timer on the same
                // thread ticks inside that message loop to find and close it.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    // Every open form other than the test's own counts as a shown message, and
                    // closing it lets the click return.
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                    {
                        shown++;
                        box.Close();
                    }
                };
                timer.Start();
                ((Button)form.Controls["btn_Connect"]).PerformClick();
                timer.Stop();
                Assert.Equal(1, shown);
                Assert.Empty(((ListBox)form.Controls["listBox1"]).Items);
            }
        }

        [Fact]
        public void PickingUsersShowsItsRows()
        {
            using (Form1 form = connectedForm(1))
            {
                ((ListBox)form.Controls["listBox1"]).SelectedItem = "USERS";
                DataGridView grid = (DataGridView)form.Controls["dataGridView1"];
                // The grid's empty new-row placeholder is skipped.
                Assert.Equal(new object[] { "jsmith", "o'brien" },
                    grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells["username"].Value));
            }
        }

        [Fact]
        public void GetMeetingsGivesTheMeetingRows()
        {
            DBWrapper dbw = new DBWrapper();
            dbw.openConnection(StandIn.Server);
            DataTable meetings = dbw.getMeetings();
            Assert.Equal(new object[] { "Planning", "Review" }, meetings.Rows.Cast<DataRow>().Select(r => r["M_Title"]));
            Assert.Equal(new DateTime(2026, 12, 16, 14, 30, 0), meetings.Rows[1]["M_Start"]);
        }

        [Fact]
        public void OpenConnectionTakesTheServerSetting()
        {
            // The parameterless openConnection reads this config setting, so it must equal the
            // fixture's address.
            Assert.Equal(StandIn.Server, ConfigurationManager.AppSettings["server"]);
            DBWrapper dbw = new DBWrapper();
            dbw.openConnection();
            Assert.Equal(new object[] { 1, 2 }, dbw.getMeetings().Rows.Cast<DataRow>().Select(r => r["M_ID"]));
        }

        [Fact]
        public void GetUserByIdOrNameGivesThatUser()
        {
            DBWrapper dbw = new DBWrapper();
            dbw.openConnection(StandIn.Server);
            // Concatenating with an empty string uses the user's ToString, which puts each column
            // as name and value on its own line.
            Assert.Equal("U_ID: 1\nuserName: jsmith\nU_Fname: John\nU_Lname: Smith\nPW: pw1\nEmail: jsmith@example.com\nRoles: initiator\n"
                + "Priority: 1\nAddress: 1 Main St\nOrganization: Acme\n", "" + dbw.getUser(1));
            // The name contains an apostrophe, which exercises how the name is put into the query.
            Assert.Equal("U_ID: 2\nuserName: o'brien\nU_Fname: Mary\nU_Lname: O'Brien\nPW: pw2\nEmail: mobrien@example.com\nRoles: participant\n"
                + "Priority: 2\nAddress: 2 High St\nOrganization: Acme\n", "" + dbw.getUser("o'brien"));
            // An ID with no row makes getUser throw IndexOutOfRangeException rather than return
            // null.
            Assert.Throws<IndexOutOfRangeException>(() => dbw.getUser(99));
        }
    }
}
