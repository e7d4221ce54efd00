/*
 * Runs the IMAP export against a local dovecot and then checks the uploaded folders with MailKit.
 * Through IClassFixture, xUnit builds one Dovecot for all tests in ImapTests and disposes it when
 * they are done. The "dovecot" binary must be on the path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MailKit;
using Xunit;

namespace SylaTec.Tests
{
    // A real dovecot on 127.0.0.1 and a free port, started for the IMAP tests and stopped after them;
    // Port, User and Password are the setting the tests log in with.
    public class Dovecot : IDisposable
    {
        /// <summary>
        /// The port is chosen in the constructor.
        /// </summary>
        public int Port;
        public string User = "alice";
        public string Password = "secret";
        /// <summary>
        /// Gives each server its own config, run, log and mail directory.
        /// </summary>
        string dir = Path.Combine(Path.GetTempPath(), "dovecot-" + Guid.NewGuid().ToString("N"));

        public Dovecot()
        {
            // Binding to port 0 makes the system pick a free port. The listener is stopped so
            // dovecot can bind that port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();

            Directory.CreateDirectory(dir + "/mail/" + User);
            // Mode 0777 lets the static userdb's uid nobody write the mail directory.
            File.SetUnixFileMode(dir + "/mail/" + User, (UnixFileMode)0x1FF);
            // The passwd-file entry takes the form user:{PLAIN}password.
            File.WriteAllText(dir + "/passwd", User + ":{PLAIN}" + Password + "\n");
            // Plain IMAP is allowed with no SSL, so the client can log in unencrypted. Maildir
            // with LAYOUT=fs and the "/" separator makes a path such as Apple/acc/INBOX a set of
            // nested folders.
            File.WriteAllText(dir + "/dovecot.conf", string.Join("\n",
                "protocols = imap", "listen = 127.0.0.1", "base_dir = " + dir + "/run", "log_path = " + dir + "/log",
                "ssl = no", "disable_plaintext_auth = no", "mail_location = maildir:" + dir + "/mail/%u:LAYOUT=fs",
                "namespace inbox {", "inbox = yes", "separator = /", "}",
                "passdb {", "driver = passwd-file", "args = " + dir + "/passwd", "}",
                "userdb {", "driver = static", "args = uid=nobody gid=nogroup home=" + dir + "/mail/%u", "}",
                "service imap-login {", "inet_listener imap {", "port = " + Port, "}", "}", ""));
            // dovecot goes to the background, and WaitForExit waits only for the process that
            // launched it. The loop below therefore waits for master.pid.
            Process.Start("dovecot", new[] { "-c", dir + "/dovecot.conf" }).WaitForExit();

            // Waits at most 50 × 100 ms, which is 5 seconds, and carries on even if the file never
            // appears.
            for (int i = 0; i < 50 && !File.Exists(dir + "/run/master.pid"); i++)
            {
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            // Stops the server by killing the master process whose id dovecot wrote to
            // run/master.pid.
            Process.GetProcessById(int.Parse(File.ReadAllText(dir + "/run/master.pid").Trim())).Kill();
        }
    }

    public class ImapTests : IClassFixture<Dovecot>
    {
        Dovecot server;

        public ImapTests(Dovecot server)
        {
            this.server = server;
        }

        [Fact]
        public void ImapUploadsEachMailboxIntoItsFolder()
        {
            string root = Tree.Make();

            // The arguments are the type, the source tree, host, port, user, password, and the
            // folder to upload under. Success exits with 0.
            Assert.Equal(0, Tree.Run("IMAP", root + "/V10", "127.0.0.1", server.Port.ToString(), server.User, server.Password, "Apple"));

            using (MailKit.Net.Imap.ImapClient client = new MailKit.Net.Imap.ImapClient())
            {
                // SecureSocketOptions.None matches "ssl = no" in the config.
                client.Connect("127.0.0.1", server.Port, MailKit.Security.SecureSocketOptions.None);
                client.Authenticate(server.User, server.Password);
                // The tree is uploaded beneath "Apple", and the ".mbox" suffixes are dropped.
                IMailFolder inbox = client.GetFolder("Apple/acc/INBOX");
                inbox.Open(FolderAccess.ReadOnly);
                // Fetch(0, -1) reads every message. The uploads must keep the order 1.emlx, then
                // 2.emlx.
                Assert.Equal(new[] { "Hello one", "Hello two" }, inbox.Fetch(0, -1, MessageSummaryItems.Envelope).Select(m => m.Envelope.Subject));
                IMailFolder work = client.GetFolder("Apple/acc/INBOX/Work");
                work.Open(FolderAccess.ReadOnly);
                Assert.Equal("Work three", work.GetMessage(0).Subject);
            }
        }

        [Fact]
        public void AWrongPasswordExitsOne()
        {
            string root = Tree.Make();

            // A failed login exits with 1, which is kept apart from the usage error's 2.
            Assert.Equal(1, Tree.Run("IMAP", root + "/V10", "127.0.0.1", server.Port.ToString(), server.User, "wrong", "Apple"));
        }
    }
}
