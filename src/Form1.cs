/*
 * Lets the user type a server name, connect through a DBWrapper and browse the loaded tables.
 * Connecting hands every table as one DataSet to the grid and lists their names; picking a name
 * switches the grid to that table.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;

namespace WindowsFormsApplication1
{
    public class Form1 : Form
    {
        private System.ComponentModel.IContainer components = null;

        private DataGridView dataGridView1;
        private ListBox listBox1;
        private Label lbl_Server;
        private TextBox textBox1;
        private Button btn_Connect;
        /// <summary>
        /// Created without debug, so the server-taking openConnection shows no message of its own;
        /// open errors appear when getAllTables runs.
        /// </summary>
        private DBWrapper dbw = new DBWrapper();

        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adds one list entry per table, using its TableName. The grid's DataMember is later set
        /// from this text, so each entry must be a table name in the bound DataSet. The list is
        /// cleared first, so a second connect does not list the tables twice.
        /// </summary>
        public void setDataSet(DataSet dS)
        {
            dataGridView1.DataSource = dS;
            listBox1.Items.Clear();
            foreach (DataTable table in dS.Tables)
            {
                listBox1.Items.Add(table.ToString());
            }
        }

        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With a DataSet as its source, the grid needs a DataMember to pick a table; the list
            // text is a table name such as "MEETING".
            dataGridView1.DataMember = listBox1.Text;
            dataGridView1.Update();
        }

        private void btn_Connect_Click(object sender, EventArgs e)
        {
            // Only a non-empty server text is tried. Every connect opens a new connection in the
            // form's wrapper, which releases the one before. A server that can't be reached is
            // reported, not thrown.
            if (!textBox1.Text.Equals(string.Empty))
            {
                try
                {
                    dbw.openConnection(textBox1.Text);
                    // Runs after openConnection returns; its SqlException, including one left by a
                    // failed open, lands in the catch below.
                    setDataSet(dbw.getAllTables());
                }
                catch (SqlException ex)
                {
                    MessageBox.Show("Error opening DB Connection:\n" + ex.Message);
                }
            }
            else MessageBox.Show("Please enter a server into the box!");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.lbl_Server = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.btn_Connect = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Location = new System.Drawing.Point(12, 38);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.Size = new System.Drawing.Size(595, 332);
            this.dataGridView1.TabIndex = 0;
            // 
            // listBox1
            // 
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Location = new System.Drawing.Point(613, 38);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(155, 329);
            this.listBox1.TabIndex = 1;
            this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
            // 
            // lbl_Server
            // 
            this.lbl_Server.AutoSize = true;
            this.lbl_Server.Location = new System.Drawing.Point(14, 8);
            this.lbl_Server.Name = "lbl_Server";
            this.lbl_Server.Size = new System.Drawing.Size(41, 13);
            this.lbl_Server.TabIndex = 2;
            this.lbl_Server.Text = "Server:";
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(61, 5);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(546, 20);
            this.textBox1.TabIndex = 3;
            // 
            // btn_Connect
            // 
            this.btn_Connect.Location = new System.Drawing.Point(613, 3);
            this.btn_Connect.Name = "btn_Connect";
            this.btn_Connect.Size = new System.Drawing.Size(150, 23);
            this.btn_Connect.TabIndex = 4;
            this.btn_Connect.Text = "Connect!";
            this.btn_Connect.UseVisualStyleBackColor = true;
            this.btn_Connect.Click += new System.EventHandler(this.btn_Connect_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(780, 382);
            this.Controls.Add(this.btn_Connect);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.lbl_Server);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.dataGridView1);
            this.Name = "Form1";
            this.Text = "Form1";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
