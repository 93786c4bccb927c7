/*
 * A fixed dialog with six labelled fields for one XML-DA connection. The constructor lays out the
 * rows and, for a non-empty server, loads that entry through OpcConfig and fills the fields,
 * decrypting the user name and password with Windows DPAPI for the current user. OnOk checks the
 * name and URL, encrypts the credentials and saves through OpcConfig.SaveServer under the original
 * server name, so a rename replaces the existing entry.
 */
using System;
using System.Drawing;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace StudioOpcManaged.XmlClient
{
    /// <summary>
    /// Edits one connection of the configuration file, or creates it when the name is empty or
    /// unknown. OK saves it (Abort when saving fails); Cancel leaves the file as it was.
    /// </summary>
    public class ConnectionForm : Form
    {
        /// <summary>
        /// The same OpcConfig loads in the constructor and saves in OnOk. It builds paths as _dir +
        /// FileName, so _dir must end with a separator.
        /// </summary>
        private readonly OpcConfig _opcConfig = new OpcConfig();
        private readonly string _dir;
        private readonly string _server;
        internal readonly TextBox NameBox = new TextBox();
        internal readonly TextBox HostBox = new TextBox();
        internal readonly TextBox UrlBox = new TextBox();
        internal readonly TextBox UserBox = new TextBox();
        internal readonly TextBox PasswordBox = new TextBox { UseSystemPasswordChar = true };
        /// <summary>
        /// Ranges from 0 to 3,600,000 ms, one hour, in steps of 1000, and shows 10000 until a
        /// stored rate is loaded.
        /// </summary>
        internal readonly NumericUpDown PingRate = new NumericUpDown { Minimum = 0, Maximum = 3600000, Increment = 1000, Value = 10000 };

        public ConnectionForm(string dir, string server)
        {
            _dir = dir;
            _server = server;
            Text = "OPC XML-DA connection";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(380, 250);
            // labels and fields are parallel arrays: row i has its label at y = 13 + 30i and its
            // field at y = 10 + 30i. The URL row (i = 2) therefore sits at 73 and 70.
            string[] labels = { "Connection name", "Host name", "Server URL", "User name", "Password", "Subscription ping rate (ms)" };
            Control[] fields = { NameBox, HostBox, UrlBox, UserBox, PasswordBox, PingRate };
            for (int i = 0; i < fields.Length; i++)
            {
                Controls.Add(new Label { Text = labels[i], Location = new Point(10, 13 + i * 30), AutoSize = true });
                fields[i].SetBounds(180, 10 + i * 30, 190, 22);
                Controls.Add(fields[i]);
            }
            Button ok = new Button { Text = "OK", Location = new Point(210, 215) };
            // Cancel closes the form through its DialogResult. OK has none, so the form stays open
            // until OnOk sets one.
            Button cancel = new Button { Text = "Cancel", Location = new Point(295, 215), DialogResult = DialogResult.Cancel };
            ok.Click += OnOk;
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;

            try
            {
                // A failure while loading stops filling at that field and leaves the rest at their
                // defaults. Causes include an unknown name, a value DPAPI cannot unprotect, or a
                // missing or out-of-range ping rate.
                if (!string.IsNullOrEmpty(server))
                {
                    Connection connection = _opcConfig.GetOpcConfig(dir, server);
                    NameBox.Text = connection.ConnectionName;
                    HostBox.Text = connection.HostName;
                    UrlBox.Text = connection.ServerUrl;
                    UserBox.Text = Decrypt(connection.UserName);
                    PasswordBox.Text = Decrypt(connection.PassWord);
                    PingRate.Value = int.Parse(connection.SubscriptionPingRate);
                }
            }
            catch (Exception)
            {
                // A new connection.
            }
        }

        private void OnOk(object sender, EventArgs e)
        {
            // Returning without setting a DialogResult keeps the dialog open for correction.
            if (NameBox.Text.Trim().Length == 0 || UrlBox.Text.Trim().Length == 0)
            {
                MessageBox.Show(this, "A connection needs a name and a server URL.", Text);
                return;
            }
            try
            {
                // _server, not the edited name, selects the entry to replace, so an empty or
                // unknown _server appends a new entry.
                _opcConfig.SaveServer(_dir, _server, new Connection
                {
                    ConnectionName = NameBox.Text.Trim(),
                    HostName = HostBox.Text.Trim(),
                    ServerUrl = UrlBox.Text.Trim(),
                    UserName = Encrypt(UserBox.Text),
                    PassWord = Encrypt(PasswordBox.Text),
                    SubscriptionPingRate = ((int)PingRate.Value).ToString(),
                });
                DialogResult = DialogResult.OK;
            }
            catch (Exception)
            {
                DialogResult = DialogResult.Abort;
            }
        }

        /// <summary>
        /// Protects a user name or password for the file, for the current user of this machine.
        /// </summary>
        public static string Encrypt(string text)
        {
            // Empty input stays empty rather than being encrypted, and Decrypt maps it back to
            // empty. Otherwise the stored text is the Base64 of a DPAPI blob, which only the same
            // Windows user can unprotect.
            if (string.IsNullOrEmpty(text))
                return "";
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.CurrentUser));
        }

        public static string Decrypt(string text)
        {
            if (string.IsNullOrEmpty(text))
                return "";
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(text), null, DataProtectionScope.CurrentUser));
        }
    }
}
