/*
 * Implements a login dialog that picks a company database and checks a user's password against it,
 * using OLE DB connections opened per query. On load, the product code set through
 * setProductProperty picks the caption, the path label and the default folder. Leaving the folder
 * box fills the grid from that folder's company table. Double-clicking a row stores the company
 * folder and fills the user list from that folder's user table. Connect compares the typed
 * password with the decoded stored one and, on a match, records the folder and closes, so
 * getCompanyPath is read after the dialog returns.
 */
namespace SeltaRex
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Data.OleDb;

    public class frmSelectDatabase : Form
    {
        private Button cmdConnect;
        private Button cmdDir;
        private IContainer components = null;
        /// <summary>
        /// Product code that selects the captions and default folder; it is read only in the Load
        /// handler, so it must be set before the form is shown.
        /// </summary>
        private string cProduct = " ";
        /// <summary>
        /// Folder of the company chosen in the grid; it is the data source for the user list and
        /// the password lookup.
        /// </summary>
        private string cCompanyPath = " ";
        /// <summary>
        /// Set to the chosen folder only after a password matches; a blank value (" ") means no
        /// successful login.
        /// </summary>
        private string cValidCompanyPath = " ";
        private FolderBrowserDialog folderBrowserDialog1;
        private Label lblDir;
        private DataGridView grdBox;
        private Panel panel1;
        private Button cmdCancel;
        private ComboBox cboUser;
        private TextBox txtCompany;
        private Label label2;
        private TextBox txtPassword;
        private Label label3;
        private Label label4;
        private ToolTip ToolTip;
        private DataGridViewTextBoxColumn conname;
        private DataGridViewTextBoxColumn dirname;
        private TextBox txtDir;

        public frmSelectDatabase()
        {
            this.InitializeComponent();
        }

        private void cmdConnect_Click(object sender, EventArgs e)
        {
            try
            {
                // A failed connection or query throws here and is shown by the catch below instead
                // of closing the form.
                this.CheckValidation();
                // Trim is needed because the "no login" value is a single space, not an empty
                // string.
                if (this.cValidCompanyPath.Trim().Length > 0)
                {
                    base.Close();
                }
                else
                {
                    MessageBox.Show("Failed to login. Invalid password.", "Message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "Message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void cmdClose_Click(object sender, EventArgs e)
        {
            base.Close();
        }

        private void cmdDir_Click(object sender, EventArgs e)
        {
            if (this.folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                this.txtDir.Text = this.folderBrowserDialog1.SelectedPath.ToUpper();
            }
        }

        private void txtDir_Leave(object sender, EventArgs e)
        {
            try
            {
                this.getCompany();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "Message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void CustomFormProperty(string cProduct)
        {
            // Any other code leaves the designer's caption, label and an empty folder box.
            if (cProduct == "ACC")
            {
                this.Text = "Excel Add-on for BRIRITOR Accounting";
                this.lblDir.Text = "BRIRITOR Accounting Path";
                this.txtDir.Text = @"C:\UBSACC90";
            }
            else if (cProduct == "IB")
            {
                this.Text = "Excel Add-on for BRIRITOR Inventory & Billing";
                this.lblDir.Text = "BRIRITOR I&B Path";
                this.txtDir.Text = @"C:\UBSSTK90";
            }
        }

        private void CheckValidation()
        {
            string cUserName = " ";
            string cPassword = " ";
            string cDBPassword = " ";
            string cSQLStmt = " ";
            OleDbConnection objConn = null;
            bool bConnected = false;
            DataSet objDs = new DataSet();

            cUserName = this.cboUser.Text.Trim();
            // Only the typed password is upper-cased, so the decoded stored value must itself be
            // upper case to match.
            cPassword = this.txtPassword.Text.Trim().ToUpper();

            string cConnectionString = "Provider=vfpoledb.1;" +
               "Data Source=" + this.cCompanyPath + ";" +
               "Collating Sequence=Machine;" +
               "Exclusive=NO";

            objConn = new OleDbConnection(cConnectionString);
            // Open sits outside the try, so a failed open skips the finally and propagates to
            // cmdConnect_Click.
            objConn.Open();
            bConnected = (objConn.State == ConnectionState.Open);

            try
            {
                if (bConnected)
                {
                    cSQLStmt = "select password from user where id = ?";

                    OleDbDataAdapter objAdapter = new OleDbDataAdapter();
                    objAdapter.SelectCommand = new OleDbCommand(cSQLStmt, objConn);
                    // OLE DB binds "?" markers by position, so this single parameter fills the id
                    // placeholder; its size of 8 matches the password box's MaxLength.
                    objAdapter.SelectCommand.Parameters.Add("id", OleDbType.VarChar, 8).Value = cUserName;
                    objAdapter.Fill(objDs);

                    // An unknown user id returns no rows and leaves cValidCompanyPath unchanged,
                    // which the caller reports as a failed login.
                    if (objDs.Tables[0].Rows.Count > 0)
                    {
                        cDBPassword = this.Decrypt(objDs.Tables[0].Rows[0][0].ToString());

                        if (cPassword.Trim() == cDBPassword.Trim())
                        {
                            this.cValidCompanyPath = this.cCompanyPath;
                        }
                    }
                }
            }
            finally
            {
                objConn.Close();
            }
        }

        /// <summary>
        /// Decodes only when the first character's code is above 122; otherwise the text is
        /// returned as is. Each character's code is reduced by its index and by 123, so a code of
        /// 188 at index 0 gives 65 ('A') and a code of 190 at index 1 gives 66 ('B'). Results
        /// outside 0 to 127 become a space (32).
        /// </summary>
        private string Decrypt(string cString)
        {
            string cDecrypted = "";
            char cChar = ' ';
            int i, nNum = 0;

            cChar = cString[0];
            nNum = cChar;

            if (nNum > 122)
            {
                for (i = 0; i < cString.Length; i++)
                {
                    cChar = cString[i];
                    nNum = cChar;

                    nNum -= i;
                    nNum -= 123;

                    if (nNum < 0 || nNum > 127) nNum = 32;

                    cDecrypted += Convert.ToChar(nNum).ToString();
                }
            }
            else
                cDecrypted = cString;

            return cDecrypted;
        }

        protected override void Dispose(bool disposing)
		{
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void frmSelectDatabase_Load(object sender, EventArgs e)
        {
            this.CustomFormProperty(this.cProduct);
            // Both paths are reset to the blank value, so a reused form starts without a chosen
            // company or a successful login.
            this.cCompanyPath = " ";
            this.cValidCompanyPath = " ";
        }

        private void getCompany()
        {
            string cSQLStmt = " ";
            OleDbConnection objConn = null;
            bool bConnected = false;
            DataSet objDs = new DataSet();
            // The folder typed in or picked with the browse button is used as is as the data
            // source.
            string cConnectionString = "Provider=vfpoledb.1;" +
                "Data Source=" + this.txtDir.Text + ";" +
                "Collating Sequence=Machine;" +
                "Exclusive=NO";
            objConn = new OleDbConnection(cConnectionString);
            objConn.Open();
            bConnected = (objConn.State == ConnectionState.Open);

            try
            {
                if (bConnected)
                {
                    cSQLStmt = "select coname, dirname from company order by coname";

                    OleDbDataAdapter objAdapter = new OleDbDataAdapter();
                    objAdapter.SelectCommand = new OleDbCommand(cSQLStmt, objConn);
                    objAdapter.Fill(objDs);

                    // The grid columns map coname and dirname through their DataPropertyName
                    // settings.
                    this.grdBox.DataSource = objDs.Tables[0];
                }            
            }
            finally
            {
                objConn.Close();
            }
        }

        private void getUserName()
        {
            string cSQLStmt = " ";
            OleDbConnection objConn = null;
            bool bConnected = false;
            DataSet objDs = new DataSet();

            string cConnectionString = "Provider=vfpoledb.1;" +
                "Data Source=" + cCompanyPath + ";" +
                "Collating Sequence=Machine;" +
                "Exclusive=NO";
            objConn = new OleDbConnection(cConnectionString);
            objConn.Open();
            bConnected = (objConn.State == ConnectionState.Open);

            try
            {
                if (bConnected)
                {
                    cSQLStmt = "select id from user order by id";

                    OleDbDataAdapter objAdapter = new OleDbDataAdapter();
                    objAdapter.SelectCommand = new OleDbCommand(cSQLStmt, objConn);
                    objAdapter.Fill(objDs);

                    // Binding to the view with DisplayMember "id" makes cboUser.Text the id that
                    // CheckValidation looks up.
                    this.cboUser.DataSource = objDs.Tables[0].DefaultView;
                    this.cboUser.DisplayMember = "id";
                    // Choosing the first row when one exists fills the user box, so Connect can
                    // run without picking a user.
                    if (objDs.Tables[0].Rows.Count > 0)
                    {
                        this.cboUser.SelectedIndex = 0;
                    }
                }
            }
            finally
            {
                objConn.Close();
            }
        }

        private void grdBox_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Columns are read by index, so the order in InitializeComponent (name, then
                // directory) must stay the same.
                this.txtCompany.Text = this.grdBox[0, this.grdBox.CurrentRow.Index].Value.ToString();
                this.cCompanyPath = this.grdBox[1, this.grdBox.CurrentRow.Index].Value.ToString();

                // The user list is reloaded from the newly chosen company folder each time a row
                // is picked.
                this.getUserName();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "Message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Builds the controls and wires the Leave, Click, CellDoubleClick and Load handlers that
        /// drive the flow. AcceptButton makes Enter run Connect, and CancelButton makes Escape run
        /// Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.lblDir = new Label();
            this.txtDir = new TextBox();
            this.cmdConnect = new Button();
            this.cmdDir = new Button();
            this.folderBrowserDialog1 = new FolderBrowserDialog();
            this.grdBox = new DataGridView();
            this.conname = new DataGridViewTextBoxColumn();
            this.dirname = new DataGridViewTextBoxColumn();
            this.panel1 = new Panel();
            this.cmdCancel = new Button();
            this.cboUser = new ComboBox();
            this.txtCompany = new TextBox();
            this.label2 = new Label();
            this.txtPassword = new TextBox();
            this.label3 = new Label();
            this.label4 = new Label();
            this.ToolTip = new ToolTip(this.components);
            ((ISupportInitialize)this.grdBox).BeginInit();
            this.panel1.SuspendLayout();
            base.SuspendLayout();
            this.lblDir.AutoSize = true;
            this.lblDir.Location = new Point(2, 15);
            this.lblDir.Name = "lblDir";
            this.lblDir.Size = new Size(111, 13);
            this.lblDir.TabIndex = 0;
            this.lblDir.Text = "BRIRITOR Accounting Path";
            this.txtDir.Location = new Point(118, 12);
            this.txtDir.Name = "txtDir";
            this.txtDir.Size = new Size(432, 20);
            this.txtDir.TabIndex = 1;
            this.txtDir.Leave += new EventHandler(this.txtDir_Leave);
            this.cmdConnect.Location = new Point(403, 7);
            this.cmdConnect.Name = "cmdConnect";
            this.cmdConnect.Size = new Size(75, 23);
            this.cmdConnect.TabIndex = 0;
            this.cmdConnect.Text = "C&onnect";
            this.cmdConnect.UseVisualStyleBackColor = true;
            this.cmdConnect.Click += new EventHandler(this.cmdConnect_Click);
            this.cmdDir.Location = new Point(556, 10);
            this.cmdDir.Name = "cmdDir";
            this.cmdDir.Size = new Size(26, 23);
            this.cmdDir.TabIndex = 5;
            this.cmdDir.TabStop = false;
            this.cmdDir.Text = "...";
            this.cmdDir.UseVisualStyleBackColor = true;
            this.cmdDir.Click += new EventHandler(this.cmdDir_Click);
            this.grdBox.BackgroundColor = SystemColors.Window;
            this.grdBox.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grdBox.Columns.AddRange(new DataGridViewColumn[] { this.conname, this.dirname });
            this.grdBox.Location = new Point(5, 37);
            this.grdBox.Name = "grdBox";
            this.grdBox.ReadOnly = true;
            this.grdBox.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            this.grdBox.RowHeadersVisible = false;
            this.grdBox.RowTemplate.ReadOnly = true;
            this.grdBox.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.grdBox.Size = new Size(577, 219);
            this.grdBox.TabIndex = 6;
            this.grdBox.TabStop = false;
            this.ToolTip.SetToolTip(this.grdBox, "Double click the row to select.");
            this.grdBox.CellDoubleClick += new DataGridViewCellEventHandler(this.grdBox_CellDoubleClick);
            this.conname.DataPropertyName = "coname";
            this.conname.HeaderText = "Company Name";
            this.conname.Name = "conname";
            this.conname.ReadOnly = true;
            this.conname.Width = 240;
            this.dirname.DataPropertyName = "dirname";
            this.dirname.HeaderText = "Directory";
            this.dirname.Name = "dirname";
            this.dirname.ReadOnly = true;
            this.dirname.Width = 325;
            this.panel1.BorderStyle = BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.cmdCancel);
            this.panel1.Controls.Add(this.cmdConnect);
            this.panel1.Location = new Point(5, 364);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(575, 36);
            this.panel1.TabIndex = 7;
            this.cmdCancel.DialogResult = DialogResult.Cancel;
            this.cmdCancel.Location = new Point(490, 7);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new Size(75, 23);
            this.cmdCancel.TabIndex = 1;
            this.cmdCancel.Text = "&Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new EventHandler(this.cmdClose_Click);
            this.cboUser.FormattingEnabled = true;
            this.cboUser.Location = new Point(118, 304);
            this.cboUser.Name = "cboUser";
            this.cboUser.Size = new Size(100, 21);
            this.cboUser.TabIndex = 3;
            this.txtCompany.BackColor = SystemColors.GradientInactiveCaption;
            this.txtCompany.Location = new Point(118, 275);
            this.txtCompany.Name = "txtCompany";
            this.txtCompany.ReadOnly = true;
            this.txtCompany.Size = new Size(250, 20);
            this.txtCompany.TabIndex = 2;
            this.label2.AutoSize = true;
            this.label2.Location = new Point(2, 278);
            this.label2.Name = "label2";
            this.label2.Size = new Size(51, 13);
            this.label2.TabIndex = 9;
            this.label2.Text = "Company";
            this.txtPassword.Location = new Point(118, 332);
            this.txtPassword.MaxLength = 8;
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new Size(100, 20);
            this.txtPassword.TabIndex = 4;
            this.label3.AutoSize = true;
            this.label3.Location = new Point(2, 335);
            this.label3.Name = "label3";
            this.label3.Size = new Size(53, 13);
            this.label3.TabIndex = 11;
            this.label3.Text = "Password";
            this.label4.AutoSize = true;
            this.label4.Location = new Point(2, 307);
            this.label4.Name = "label4";
            this.label4.Size = new Size(43, 13);
            this.label4.TabIndex = 13;
            this.label4.Text = "User ID";
            base.AcceptButton = this.cmdConnect;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = this.cmdCancel;
            base.ClientSize = new Size(594, 410);
            base.Controls.Add(this.label4);
            base.Controls.Add(this.txtPassword);
            base.Controls.Add(this.label3);
            base.Controls.Add(this.txtCompany);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.cboUser);
            base.Controls.Add(this.panel1);
            base.Controls.Add(this.grdBox);
            base.Controls.Add(this.cmdDir);
            base.Controls.Add(this.txtDir);
            base.Controls.Add(this.lblDir);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "frmSelectDatabase";
            base.ShowIcon = false;
            base.Load += new EventHandler(this.frmSelectDatabase_Load);
            ((ISupportInitialize)this.grdBox).EndInit();
            this.panel1.ResumeLayout(false);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Write-only; it must be set before the form loads so that the Load handler sees the
        /// product code.
        /// </summary>
        public string setProductProperty
        {
            set
            {
                this.cProduct = value;
            }
        }

        /// <summary>
        /// Returns a blank value (" ") unless a password matched before the dialog closed.
        /// </summary>
        public string getCompanyPath
        {
            get
            {
                return this.cValidCompanyPath;
            }
        }
    }
}
