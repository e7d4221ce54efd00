// Stand-in for Aspose.Email's ImapClient (no registry here serves Aspose.Email), over MailKit.
using System;
using System.Collections.Generic;
using System.Linq;
using MailKit;
using MailKit.Security;

namespace Aspose.Email.Clients.Imap
{
    public class ImapFolderInfo
    {
        public string Name;
    }

    public class ImapClient : IDisposable
    {
        MailKit.Net.Imap.ImapClient client = new MailKit.Net.Imap.ImapClient();

        public ImapClient(string host, int port, string username, string password)
        {
            client.Connect(host, port, SecureSocketOptions.Auto);
            client.Authenticate(username, password);
        }

        public bool ExistFolder(string name, out ImapFolderInfo folder)
        {
            try
            {
                folder = new ImapFolderInfo { Name = client.GetFolder(name).FullName };
            }
            catch (FolderNotFoundException)
            {
                folder = null;
            }
            return folder != null;
        }

        // name is a full path with '/' between levels; the levels that are missing are made.
        public void CreateFolder(string name)
        {
            IMailFolder parent = client.GetFolder(client.PersonalNamespaces[0]);
            foreach (string level in name.Split('/'))
            {
                IMailFolder folder = parent.GetSubfolders().FirstOrDefault(f => f.Name == level);
                parent = folder ?? parent.Create(level, true);
            }
        }

        public List<ImapFolderInfo> ListFolders(string name)
        {
            return client.GetFolder(name).GetSubfolders().Select(f => new ImapFolderInfo { Name = f.FullName }).ToList();
        }

        public void SelectFolder(string name)
        {
            client.GetFolder(name).Open(FolderAccess.ReadWrite);
        }

        public void AppendMessage(string folder, MailMessage message)
        {
            client.GetFolder(folder).Append(message.message);
        }

        public void Dispose()
        {
            client.Disconnect(true);
            client.Dispose();
        }
    }
}
