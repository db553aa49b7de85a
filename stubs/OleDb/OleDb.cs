// Stand-in for the Visual FoxPro OLE DB provider, which Mono does not have (its System.Data.OleDb
// is not implemented). Compiled into SeltaRex on non-Windows builds only, where these types win
// over System.Data's. It reads the DBF tables of the Data Source folder itself and runs the
// statements frmSelectDatabase gives: listed columns from a table, an optional
// "where column = ?", an optional "order by column". As on Windows, file names match whatever
// their case.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Data.OleDb
{
    public enum OleDbType
    {
        VarChar = 200
    }

    public class OleDbParameter
    {
        public object Value { get; set; }
    }

    public class OleDbParameterCollection : List<OleDbParameter>
    {
        /// <summary>
        /// Name, type and size are ignored in this stub; the real Add sets them on the new
        /// parameter.
        /// </summary>
        public OleDbParameter Add(string name, OleDbType type, int size)
        {
            OleDbParameter parameter = new OleDbParameter();
            Add(parameter);
            return parameter;
        }
    }

    public class OleDbConnection
    {
        private readonly string _DataSource = "";

        /// <summary>
        /// Only Data Source is read here; the real connection hands the whole string, Provider
        /// included, to an OLE DB provider.
        /// </summary>
        public OleDbConnection(string connectionString)
        {
            foreach (string part in connectionString.Split(';'))
            {
                if (part.StartsWith("Data Source=", StringComparison.OrdinalIgnoreCase))
                {
                    _DataSource = part.Substring("Data Source=".Length);
                }
            }
        }

        public ConnectionState State { get; private set; }

        internal string Folder { get; private set; }

        public void Open()
        {
            Folder = Find(_DataSource);
            if (Folder == null || !Directory.Exists(Folder))
            {
                // This stub throws InvalidOperationException, while the real Open reports provider
                // errors as OleDbException.
                throw new InvalidOperationException("Invalid path or file name.");
            }
            State = ConnectionState.Open;
        }

        public void Close()
        {
            State = ConnectionState.Closed;
        }

        /// <summary>
        /// The file or folder at the path, its names matched whatever their case; null when there is none.
        /// </summary>
        internal static string Find(string path)
        {
            string found = Path.IsPathRooted(path) ? "/" : Directory.GetCurrentDirectory();
            foreach (string name in path.Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                found = Directory.Exists(found) ? Directory.EnumerateFileSystemEntries(found)
                    .FirstOrDefault(entry => string.Equals(Path.GetFileName(entry), name, StringComparison.OrdinalIgnoreCase)) : null;
                if (found == null)
                {
                    return null;
                }
            }
            return found;
        }
    }

    public class OleDbCommand
    {
        public OleDbCommand(string commandText, OleDbConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get; }

        public OleDbConnection Connection { get; }

        public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();
    }

    public class OleDbDataAdapter
    {
        private static readonly Regex Statement = new Regex(
            @"^select (.+) from (\w+)(?: where (\w+) = \?)?(?: order by (\w+))?$", RegexOptions.IgnoreCase);

        public OleDbCommand SelectCommand { get; set; }

        public int Fill(DataSet dataSet)
        {
            // Only one statement form is accepted here, and only the first parameter's value is
            // used. The real Fill passes the command and all its parameters to the provider, and
            // it opens a closed connection for the call; this stub does not check the connection's
            // state.
            Match match = Statement.Match(SelectCommand.CommandText.Trim());
            if (!match.Success)
            {
                throw new NotSupportedException("Not supported: " + SelectCommand.CommandText);
            }

            string file = OleDbConnection.Find(Path.Combine(SelectCommand.Connection.Folder, match.Groups[2].Value + ".dbf"));
            if (file == null)
            {
                throw new InvalidOperationException("File '" + match.Groups[2].Value + ".dbf' does not exist.");
            }

            IEnumerable<Dictionary<string, string>> rows = Read(file);
            if (match.Groups[3].Success)
            {
                string value = Convert.ToString(SelectCommand.Parameters[0].Value).TrimEnd();
                rows = rows.Where(row => row[match.Groups[3].Value] == value);
            }
            if (match.Groups[4].Success)
            {
                rows = rows.OrderBy(row => row[match.Groups[4].Value], StringComparer.Ordinal);
            }

            string[] columns = match.Groups[1].Value.Split(',').Select(column => column.Trim()).ToArray();
            DataTable table = dataSet.Tables.Add("Table");
            foreach (string column in columns)
            {
                table.Columns.Add(column);
            }
            foreach (Dictionary<string, string> row in rows)
            {
                table.Rows.Add(columns.Select(column => (object)row[column]).ToArray());
            }
            return table.Rows.Count;
        }

        /// <summary>
        /// The records of a DBF table that are not deleted, each field's text a byte to a char,
        /// without its trailing blanks.
        /// </summary>
        private static List<Dictionary<string, string>> Read(string file)
        {
            byte[] data = File.ReadAllBytes(file);
            int count = BitConverter.ToInt32(data, 4);
            int headerLength = BitConverter.ToInt16(data, 8);
            int recordLength = BitConverter.ToInt16(data, 10);

            List<Tuple<string, int, int>> fields = new List<Tuple<string, int, int>>();
            int offset = 1;
            for (int at = 32; data[at] != 0x0D; at += 32)
            {
                fields.Add(Tuple.Create(Text(data, at, 11).Split('\0')[0], offset, (int)data[at + 16]));
                offset += data[at + 16];
            }

            List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
            for (int i = 0; i < count; i++)
            {
                int record = headerLength + i * recordLength;
                if (data[record] == '*')
                {
                    continue;
                }
                Dictionary<string, string> row = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (Tuple<string, int, int> field in fields)
                {
                    row[field.Item1] = Text(data, record + field.Item2, field.Item3).TrimEnd();
                }
                rows.Add(row);
            }
            return rows;
        }

        private static string Text(byte[] data, int start, int length)
        {
            char[] text = new char[length];
            for (int i = 0; i < length; i++)
            {
                text[i] = (char)data[start + i];
            }
            return new string(text);
        }
    }
}
