// Plain stand-in for Aspose.Email's PersonalStorage: no served package writes the PST format.
// The .pst file is a zip archive in which each folder is a directory entry and each message an .msg entry.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Aspose.Email.Mapi;

namespace Aspose.Email.Storage.Pst
{
    public enum FileFormatVersion
    {
        Unicode
    }

    public class PersonalStorage : IDisposable
    {
        ZipArchive archive;

        public FolderInfo RootFolder
        {
            get { return new FolderInfo { archive = archive, path = "" }; }
        }

        /// <summary>
        /// The version argument is ignored here, while Aspose.Email uses it to choose the PST
        /// format it writes.
        /// </summary>
        public static PersonalStorage Create(string path, FileFormatVersion version)
        {
            return new PersonalStorage { archive = new ZipArchive(new FileStream(path, FileMode.Create), ZipArchiveMode.Update) };
        }

        public static PersonalStorage FromFile(string path)
        {
            return new PersonalStorage { archive = new ZipArchive(new FileStream(path, FileMode.Open), ZipArchiveMode.Update) };
        }

        public void Dispose()
        {
            archive.Dispose();
        }
    }

    public class FolderInfo
    {
        internal ZipArchive archive;
        internal string path;

        public FolderInfo GetSubFolder(string name)
        {
            if (archive.GetEntry(path + name + "/") == null)
            {
                return null;
            }
            return new FolderInfo { archive = archive, path = path + name + "/" };
        }

        public FolderInfo AddSubFolder(string name)
        {
            archive.CreateEntry(path + name + "/");
            return new FolderInfo { archive = archive, path = path + name + "/" };
        }

        // Each message is written as SaveOptions.DefaultMsg writes it, numbered within its folder.
        public void AddMessage(MapiMessage message)
        {
            int count = archive.Entries.Count(e => e.FullName.StartsWith(path) && e.FullName.EndsWith(".msg") && e.FullName.IndexOf('/', path.Length) < 0);
            string file = Path.GetTempFileName();
            message.mail.Save(file, SaveOptions.DefaultMsg);
            archive.CreateEntryFromFile(file, path + (count + 1) + ".msg");
            File.Delete(file);
        }
    }
}
