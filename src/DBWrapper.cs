/*
 * Wraps one SQL Server connection and loads query results from it into ADO.NET tables. An
 * openConnection overload must run first: each builds a connection string from the stored fields
 * or from its arguments, then stores a new connection. The query methods read through that stored
 * connection with a SqlDataAdapter. Open errors are caught and at most shown in a message box, so
 * a failed connection usually surfaces later, when a query runs.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace WindowsFormsApplication1
{
    /// <summary>
    /// Holds a single SqlConnection. Each openConnection call disposes it and replaces it with a
    /// new one.
    /// </summary>
    public class DBWrapper
    {
        /// <summary>
        /// Null until the first openConnection call, so query methods need a connection opened
        /// before them.
        /// </summary>
        private SqlConnection dbConn;
        public void debugOn()
        {
            this.debug = true;
        }

        public void debugOff()
        {
            this.debug = false;
        }

        string userName = "dbuser01";
        string password = "<DB_PASSWORD>";
        /// <summary>
        /// Read once per instance as the field is set: the "server" app setting if present,
        /// otherwise a fixed default.
        /// </summary>
        string server = System.Configuration.ConfigurationManager.AppSettings["server"] ?? "10.0.0.13";
        string trustedConnection = "no";
        string database = "MVP";
        string connTimeOut = "30"; //Connection Timeout
        bool debug = false;

        public DBWrapper()
        {
            debugOff();
        }

        public DBWrapper(bool debug)
        {
            if (debug)
                debugOn(); //if true
            else
                debugOff(); //if false
        }

        /// <summary>
        /// Uses only the stored fields. Unlike the other overloads, it shows an open failure
        /// whatever the debug flag, and it never reports success.
        /// </summary>
        public void openConnection()
        {
            // The previous connection is released before the field is replaced, so the wrapper
            // holds at most one connection.
            if (dbConn != null)
                dbConn.Dispose();
            this.dbConn = new SqlConnection(buildConnString(this.userName, this.password, this.server, this.trustedConnection, this.database, this.connTimeOut));
            try
            {
                dbConn.Open();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error opening DB Connection:\n" + ex.ToString());
            }
        }

        /// <summary>
        /// Messages appear only with debug on, so otherwise a failed open is silent and the
        /// unopened connection stays in the field.
        /// </summary>
        public void openConnection(string srvr)
        {
            if (dbConn != null)
                dbConn.Dispose();
            this.dbConn = new SqlConnection(buildConnString(this.userName, this.password, srvr, this.trustedConnection, this.database, this.connTimeOut));
            try
            {
                dbConn.Open();
                if (debug)
                    MessageBox.Show("DB Opened Successfully.");
            }
            catch (Exception ex)
            {
                if (debug)
                    MessageBox.Show("Error opening DB Connection:\n" + ex.ToString());
            }
        }

        /// <summary>
        /// Settings come only from the arguments and aren't stored, so a later parameterless call
        /// goes back to the fields.
        /// </summary>
        public void openConnection(string uN, string pass, string srvr, string trustConn, string dB, string connTime)
        {
            if (dbConn != null)
                dbConn.Dispose();
            this.dbConn = new SqlConnection(buildConnString(uN, pass, srvr, trustConn, dB, connTime));
            try
            {
                dbConn.Open();
                if (debug)
                    MessageBox.Show("DB Opened Successfully.");
            }
            catch (Exception ex)
            {
                if (debug)
                    MessageBox.Show("Error opening DB Connection:\n" + ex.ToString());
            }
        }

        /// <summary>
        /// The builder accepts these keywords and synonyms and throws on a key or value it can't
        /// convert. The overloads call this before their try, so such an error reaches their
        /// caller.
        /// </summary>
        private string buildConnString(string uN, string pass, string server, string tC, string dB, string connTO)
        {
            SqlConnectionStringBuilder connString = new SqlConnectionStringBuilder();
            connString["user id"] = uN;
            connString["password"] = pass;
            connString["server"] = server;
            connString["Trusted_Connection"] = tC;
            connString["database"] = dB;
            // The timeout is text that the builder parses as seconds, for example "30" for thirty
            // seconds.
            connString["connection timeout"] = connTO;

            return connString.ConnectionString;
        }

        public DataSet getAllTables()

        {
            string comm = "";
            comm += "SELECT * FROM ATTEND;";
            comm += "SELECT * FROM DISTRIBUTED_ROOM;";
            comm += "SELECT * FROM EQUIPMENT;";
            comm += "SELECT * FROM EQUIPMENT_BOOKED;";
            comm += "SELECT * FROM EXCLUSION_TIME_SET;";
            comm += "SELECT * FROM MEETING;";
            comm += "SELECT * FROM PHYSICAL_ROOM;";
            comm += "SELECT * FROM PREFERENCE_TIME_SET;";
            comm += "SELECT * FROM ROOM;";
            comm += "SELECT * FROM ROOM_BOOKED;";
            comm += "SELECT * FROM USERS;";

            DataSet dS = new DataSet();
            SqlDataAdapter da = new SqlDataAdapter(comm, this.dbConn);
            // The adapter names result sets Table, Table1, Table2 and so on, in batch order, so
            // these mappings must follow the SELECTs above: the sixth query, MEETING, arrives as
            // Table5. Adding or moving a query shifts every mapping after it.
            da.TableMappings.Add("Table", "ATTEND");
            da.TableMappings.Add("Table1", "DISTRIBUTED_ROOM");
            da.TableMappings.Add("Table2", "EQUIPMENT");
            da.TableMappings.Add("Table3", "EQUIPMENT_BOOKED");
            da.TableMappings.Add("Table4", "EXCLUSION_TIME_SET");
            da.TableMappings.Add("Table5", "MEETING");
            da.TableMappings.Add("Table6", "PHYSICAL_ROOM");
            da.TableMappings.Add("Table7", "PREFERENCE_TIME_SET");
            da.TableMappings.Add("Table8", "ROOM");
            da.TableMappings.Add("Table9", "ROOM_BOOKED");
            da.TableMappings.Add("Table10", "USERS");
            // Fill opens a closed connection and closes it afterwards, so a connection whose open
            // failed is tried again here and its error is thrown to the caller.
            da.Fill(dS);
            return dS;
        }

        public DataTable getMeetings()
        {
            SqlDataAdapter da = new SqlDataAdapter("SELECT * FROM MEETING", dbConn);

            DataTable table = new DataTable();
            da.Fill(table);

            return table;
        }

        /// <summary>
        /// Uses the first row matching the ID; if none matches, Rows[0] throws instead of returning
        /// null.
        /// </summary>
        public user getUser(int userID)
        {
            DataTable table = new DataTable();
            SqlDataAdapter da = new SqlDataAdapter("SELECT * FROM USERS WHERE U_ID = "+ userID, dbConn);
            
            da.Fill(table);
            DataRow dR = table.Rows[0];
            user usr = new user(dR);
            return usr;
        }

        public user getUser(string uName)
        {
            DataTable table = new DataTable();
            SqlDataAdapter da = new SqlDataAdapter("SELECT * FROM USERS WHERE username = @username", dbConn);
            // Null is sent as DBNull because a parameter whose value is null counts as not
            // supplied when the command runs.
            da.SelectCommand.Parameters.AddWithValue("@username", (object)uName ?? DBNull.Value);
            da.Fill(table);
            DataRow dR = table.Rows[0];
            user usr = new user(dR);
            return usr;
        }
    }
}
