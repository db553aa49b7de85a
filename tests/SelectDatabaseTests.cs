/*
 * Drives the database selection dialog against dBase tables built in a temp folder: a company
 * table naming two company folders, each with a user table of IDs and encoded passwords. Controls
 * are set and private handlers invoked through Ui, and the tests then check the message boxes
 * shown, the grid and user list, and the company path the dialog returns. Handle requires a
 * handler to show no message box. PickCompany, which most tests start from, loads the company list
 * and double-clicks one row.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SeltaRex;
using Xunit;

namespace BRIRITOR.Tests
{
    public class SelectDatabaseTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder and dialog.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "SeltaRex.Tests." + Guid.NewGuid().ToString("N"));
        readonly frmSelectDatabase dialog = new frmSelectDatabase();

        public SelectDatabaseTests()
        {
            Directory.CreateDirectory(Path.Combine(root, "beta"));
            Directory.CreateDirectory(Path.Combine(root, "alpha"));
            // Beta comes first in the file, so the expected Alpha-first list checks that companies
            // are sorted by name.
            Dbf(Path.Combine(root, "COMPANY.DBF"), new[] { "CONAME", "DIRNAME" },
                new[] { "Beta Sdn Bhd", Path.Combine(root, "beta") }, new[] { "Alpha Trading", Path.Combine(root, "alpha") });
            Dbf(Path.Combine(root, "beta", "user.dbf"), new[] { "ID", "PASSWORD" },
                new[] { "SUPER", Encode("SECRET") }, new[] { "ADMIN", Encode("BETA1") });
            Dbf(Path.Combine(root, "alpha", "user.dbf"), new[] { "ID", "PASSWORD" }, new[] { "ADMIN", Encode("ALPHA") });
            dialog.Show();
        }

        /// <summary>
        /// A password as the user table stores it.
        /// </summary>
        static string Encode(string password)
        {
            // Each character is shifted by its position plus 123: for "AB", 'A' (65) becomes 188
            // and 'B' (66) becomes 190.
            return new string(password.Select((c, i) => (char)(c + i + 123)).ToArray());
        }

        /// <summary>
        /// A dBase table of character fields.
        /// </summary>
        static void Dbf(string file, string[] fields, params string[][] rows)
        {
            const byte width = 80;
            using (BinaryWriter writer = new BinaryWriter(File.Create(file)))
            {
                writer.Write((byte)3);
                writer.Write(new byte[3]);
                writer.Write(rows.Length);
                // The header length covers the 32-byte header, 32 bytes for each field descriptor
                // and the 0x0D terminator: two fields give 97.
                writer.Write((short)(33 + 32 * fields.Length));
                // The record length is one deletion-flag byte plus 80 for each field: two fields
                // give 161.
                writer.Write((short)(1 + width * fields.Length));
                writer.Write(new byte[20]);
                foreach (string field in fields)
                {
                    byte[] descriptor = new byte[32];
                    Bytes(field).CopyTo(descriptor, 0);
                    descriptor[11] = (byte)'C';
                    descriptor[16] = width;
                    writer.Write(descriptor);
                }
                writer.Write((byte)0x0D);
                foreach (string[] row in rows)
                {
                    // A blank flag marks the record as live; an asterisk would mark it deleted.
                    writer.Write((byte)' ');
                    foreach (string value in row)
                    {
                        // PadRight does not shorten text, so every value must fit in 80 characters
                        // to keep the fields aligned.
                        writer.Write(Bytes(value.PadRight(width)));
                    }
                }
            }
        }

        static byte[] Bytes(string text)
        {
            // Each char keeps only its low byte, so text must stay within character codes 0 to
            // 255.
            return text.Select(c => (byte)c).ToArray();
        }

        void Handle(string handler, object sender, EventArgs e)
        {
            Assert.Empty(Ui.MessageBoxes(() => Ui.Call(dialog, handler, sender, e)));
        }

        /// <summary>
        /// Lists the companies as a browsed path (upper-cased) does, and double-clicks a row.
        /// </summary>
        DataGridView PickCompany(int row)
        {
            // Upper-casing the temp path checks that folders and tables are found whatever their
            // case on disk.
            Ui.Get<TextBox>(dialog, "txtDir").Text = root.ToUpper();
            Handle("txtDir_Leave", null, EventArgs.Empty);
            DataGridView grid = Ui.Get<DataGridView>(dialog, "grdBox");
            grid.CurrentCell = grid[0, row];
            Handle("grdBox_CellDoubleClick", grid, new DataGridViewCellEventArgs(0, row));
            return grid;
        }

        [Fact]
        public void ProductSetsCaptions()
        {
            frmSelectDatabase ib = new frmSelectDatabase { setProductProperty = "IB" };
            ib.Show();
            Assert.Equal("Excel Add-on for BRIRITOR Inventory & Billing", ib.Text);
            Assert.Equal("BRIRITOR I&B Path", Ui.Get<Label>(ib, "lblDir").Text);
            Assert.Equal(@"C:\UBSSTK90", Ui.Get<TextBox>(ib, "txtDir").Text);
        }

        [Fact]
        public void CompaniesAndTheirUsersAreListed()
        {
            DataGridView grid = PickCompany(1);
            Assert.Equal(new[] { "Alpha Trading", "Beta Sdn Bhd" },
                grid.Rows.Cast<DataGridViewRow>().Where(row => !row.IsNewRow).Select(row => row.Cells[0].Value).ToArray());
            Assert.Equal("Beta Sdn Bhd", Ui.Get<TextBox>(dialog, "txtCompany").Text);
            Assert.Equal(new[] { "ADMIN", "SUPER" }, Ui.Get<ComboBox>(dialog, "cboUser").Items.Cast<DataRowView>().Select(user => user["id"]).ToArray());
        }

        [Fact]
        public void ConnectChecksThePassword()
        {
            PickCompany(1);
            Ui.Get<TextBox>(dialog, "txtPassword").Text = "alpha";
            Assert.Equal(new[] { "Failed to login. Invalid password." },
                Ui.MessageBoxes(() => Ui.Call(dialog, "cmdConnect_Click", null, EventArgs.Empty)));
            // A refused login leaves the company path blank; Trim allows for padding.
            Assert.Equal("", dialog.getCompanyPath.Trim());

            // The stored password was encoded from upper-case text, so this lower-case entry is
            // expected to be accepted.
            Ui.Get<TextBox>(dialog, "txtPassword").Text = "beta1";
            Handle("cmdConnect_Click", null, EventArgs.Empty);
            Assert.Equal(Path.Combine(root, "beta"), dialog.getCompanyPath);
            Assert.False(dialog.Visible);
        }

        [Fact]
        public void MissingFolderShowsTheError()
        {
            Ui.Get<TextBox>(dialog, "txtDir").Text = Path.Combine(root, "none");
            Assert.Equal(new[] { "Invalid path or file name." },
                Ui.MessageBoxes(() => Ui.Call(dialog, "txtDir_Leave", null, EventArgs.Empty)));
        }

        [Fact]
        public void CancelClosesWithoutACompany()
        {
            PickCompany(0);
            Ui.Get<Button>(dialog, "cmdCancel").PerformClick();
            Assert.False(dialog.Visible);
            Assert.Equal("", dialog.getCompanyPath.Trim());
        }
    }
}
