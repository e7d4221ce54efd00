/*
 * Exports the selected mail nodes to per-message files (EML, MSG, MHT or HTML, with PDF, DOC and
 * TXT made from an intermediate HTML file), to rows of one CSV file, to MBOX files, to a PST store
 * or to folders on an IMAP server. Every save method walks variables.selectedFiles: a "dir" node
 * is a list of message entries mirrored into a nested folder tree, and a "file" node is one
 * message. Progress goes into shared lists in variables, indexed by fileCount. save passes each
 * message to convertmessages, which uses the naming, CSV and watermark helpers, and every method
 * polls variables.stopExport so a run can be stopped between steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Aspose.Email.Mime;
using Aspose.Email.Mapi;
using System.Text;
using Aspose.Email.Storage.Mbox;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Clients;
using Aspose.Words.Lists;
using System.Runtime.InteropServices;
using Aspose.Words;
using iText.Layout;
using iText.Kernel.Pdf;
using Aspose.Email.Storage.Pst;
using iText.Kernel.Pdf.Canvas;
using iText.Kernel.Pdf.Extgstate;
using iText.Kernel.Font;
using iText.IO.Font;
using iText.Layout.Properties;
using Rectangle = iText.Kernel.Geom.Rectangle;
using TextAlignment = iText.Layout.Properties.TextAlignment;
using iText.Layout.Element;
using System.Linq;




namespace SylaTec
{
    /// <summary>
    /// Holds only static members, and all state lives in the static fields below and in variables,
    /// so two exports running at once would share the same folder cursors and counters.
    /// </summary>
    class Export
    {

        /// <summary>
        /// PST folder cursors for savetoPST: rootfolder gets the folder found or added for each
        /// path segment, and parentfolder then points at it, so after the walk parentfolder is the
        /// folder that receives the messages.
        /// </summary>
        public static Aspose.Email.Storage.Pst.FolderInfo rootfolder = new Aspose.Email.Storage.Pst.FolderInfo();
        public static Aspose.Email.Storage.Pst.FolderInfo roottemp = new Aspose.Email.Storage.Pst.FolderInfo();
        public static Aspose.Email.Storage.Pst.FolderInfo parentfolder = new Aspose.Email.Storage.Pst.FolderInfo();

        /// <summary>
        /// IMAP folder names for savetoImap: imapParent holds the root folder name chosen once per
        /// run, and imapSubParent moves down one segment at a time to the folder that the current
        /// node's messages are appended to.
        /// </summary>
        public static String imapParent = null;
        public static String imapSubParent = null;
        


        /// <summary>
        /// Writes each selected message to its own file under variables.destination. Nodes are
        /// handled in list order. A stop request ends the run after the current message and leaves
        /// exportStatus at Aborted.
        /// </summary>
        public static void save()
        {
            foreach (Node n in variables.selectedFiles)
            {
                if (variables.stopExport)
                {
                    break;
                }

                string msgPath = null;

                // ext is the extension of the files written here and also picks the branch in
                // convertmessages. PDF, DOC and TXT use .html because convertmessages first saves
                // HTML and then converts that file and deletes it.
                if (variables.exportType == "PDF" || variables.exportType == "DOC" || variables.exportType == "TXT")
                {
                    variables.ext = ".html";
                }
                else
                {
                    variables.ext = "." + variables.exportType.ToLower();
                }
                
                if (variables.stopExport)
                {
                    variables.exportStatus = "Aborted";

                    break;
                }
                
                // foldercount and folder are progress values for the current node, and folder
                // holds its full path.
                variables.foldercount = variables.foldercount + 1;
                variables.folder = n.FullPath;
                
                // For a "dir" node, EmailList holds the entries to load as messages, and the
                // segments of Tag are recreated as folders under the destination.
                if (n.Type == "dir")
                    {
                    variables.exportStatus = "In Progress";
                    variables.emailCount = 0;
                    // The progress lists are kept in step by index. List.Insert at fileCount moves
                    // any entry already at that index to the right, so the value inserted last for
                    // the current node is the one found at index fileCount.
                    variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
                    variables.totItemCountlist.Insert(variables.fileCount, n.EmailList.Count); 
                    variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
                    variables.mboxfilesList.Insert(variables.fileCount, n.FullPath);
                    variables.fileCountdisp = variables.fileCountdisp + 1;

                        // When MSGCount is zero the node gets the No Data entries instead, and no
                        // folders are created for it.
                        if(n.MSGCount > 0)
                        {
                        Log.WriteLog("\n");
                        Log.WriteLog("Folder : " + n.FullPath);

                        var destPath = variables.destination;

                        // Each Tag segment becomes one nested directory. A segment equal to
                        // variables.appleversion is skipped, and a .mbox suffix is dropped. For
                        // example, Tag Inbox.mbox then Work, joined by the platform separator,
                        // gives destination/Inbox/Work.
                        foreach (var subdir in n.Tag.Split(Path.DirectorySeparatorChar))
                        {
                            if (subdir != variables.appleversion)
                            {
                                string text = null;
                                if (subdir.ToLower().Contains(".mbox"))
                                {
                                    text = subdir.Replace(".mbox", "");
                                }
                                else
                                {
                                    text = subdir;
                                }
                                destPath = Path.Combine(destPath, text);
                                // Each level is created when it is reached, so the next
                                // Path.Combine always builds on a directory that exists.
                                if (!Directory.Exists(destPath))
                                {
                                    Directory.CreateDirectory(destPath);
                                }
                            }
                        }
                        
                        foreach (var message in n.EmailList)
                            {
                            try
                            {
                                // This break leaves only the message loop. The Completed status
                                // set after that loop is turned back into Aborted by the stop
                                // check that follows the node branches.
                                if (variables.stopExport)
                                {
                                    variables.exportStatus = "Aborted";

                                    break;
                                }
                                // When productType is "1", at most 25 messages are exported per
                                // node. The limit applies per node because emailCount is reset at
                                // the start of each node.
                                if(variables.productType == "1" && variables.emailCount >= 25)
                                {
                                    break;
                                }

                                // Each entry is loaded as a MailMessage and also converted to a
                                // MapiMessage. The MapiMessage supplies the sender, subject and
                                // delivery time used for the file name and the CSV row.
                                Aspose.Email.MailMessage mailmessage = Aspose.Email.MailMessage.Load(message);
                                Aspose.Email.Mapi.MapiMessage mapiMsg = Aspose.Email.Mapi.MapiMessage.FromMailMessage(mailmessage);

                                // The current emailCount is the message number in the file name.
                                // Within one node, names therefore carry 0, 1, 2 and so on, even
                                // when two messages have the same subject and date.
                                msgPath = get_email_file_path_using_message(mapiMsg, variables.emailCount, destPath);

                                convertmessages(mailmessage, mapiMsg, msgPath, destPath);

                                variables.item = mailmessage.Subject;

                                // The counter moves on only after convertmessages returns. A
                                // failed message is logged by the catch and skipped, and it takes
                                // no number.
                                variables.emailCount = variables.emailCount + 1;
                                    variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
                                    variables.totItemCountlist.Insert(variables.fileCount, n.EmailList.Count);
                                    variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
                                }

                            catch (Exception e)
                                {
                                // The failing entry itself is written to the log, so the message
                                // that could not be converted can be found later.
                                Log.WriteLog("Conversion Status : Failed : " + message + " : " + e.Message);
                                }
                            }
                        Log.WriteLog("Total Messages Count : " + n.EmailList.Count);
                        Log.WriteLog("Converted Messages Count : " + variables.emailCount);
                        Log.WriteLog("---------------------------------------------------------------------------------");

                        // Completed is set even when some messages failed or the limit cut the
                        // loop short. Only the two logged counts show the difference.
                        variables.exportStatus = "Completed";
                        }

                    else
                        {
                        // An empty node still gets one entry in each count and status list, so
                        // those lists stay aligned with mboxfilesList, which already received this
                        // node's path.
                        variables.exportStatus = "No Data";
                        variables.totExportedCountlist.Insert(variables.fileCount, 0);
                        variables.totItemCountlist.Insert(variables.fileCount, 0);
                        variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
                    }
                    }

                else if (n.Type == "file")
                {
                    {
                        // A "file" node is a single message at n.FullPath. It is written straight
                        // into variables.destination, with no mirrored folders.
                        Log.WriteLog("\n");
                        Log.WriteLog("File : " + n.FullPath);

                        variables.exportStatus = "In Progress";
                        variables.emailCount = 0;
                        variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
                        // For a single file the item total is the exported count itself, so the
                        // lists read 0 of 0 before the export and 1 of 1 after a success.
                        variables.totItemCountlist.Insert(variables.fileCount, variables.emailCount);
                        variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
                        variables.mboxfilesList.Insert(variables.fileCount, n.FullPath);
                        variables.fileCountdisp = variables.fileCountdisp + 1;

                        try 
                            {
                                // This branch has no message loop, so this break leaves the loop
                                // over selected nodes and ends the whole run.
                                if (variables.stopExport)
                                {
                                    variables.exportStatus = "Aborted";

                                break;
                                }
                                
                            if (variables.productType == "1" && variables.emailCount >= 25)
                            {
                                break;
                            }

                            Aspose.Email.MailMessage mailmessage = Aspose.Email.MailMessage.Load(n.FullPath);
                            Aspose.Email.Mapi.MapiMessage mapiMsg = Aspose.Email.Mapi.MapiMessage.FromMailMessage(mailmessage);
                            
                                msgPath = get_email_file_path_using_message(mapiMsg, variables.emailCount, variables.destination);

                                convertmessages(mailmessage, mapiMsg, msgPath, variables.destination);

                                variables.item = mailmessage.Subject;

                                variables.emailCount = variables.emailCount + 1;
                                    variables.exportStatus = "Completed";
                                    variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
                                    variables.totItemCountlist.Insert(variables.fileCount, variables.emailCount);
                                    variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
                                    Log.WriteLog("Conversion Status : Success");
                                    Log.WriteLog("-------------------------------------------------------------------------------------");
                                }

                        catch (Exception e)
                            {
                                // continue goes straight to the next node and skips the fileCount
                                // increment below. The next node's progress entries are therefore
                                // inserted at the same index.
                                Log.WriteLog("Conversion Status : Failed : " + e.Message);
                                continue;
                            }
                    }

                }

                    // When a stop was requested during the node, this check replaces any Completed
                    // with Aborted and ends the run before fileCount moves on.
                    if (variables.stopExport)
                    {
                        variables.exportStatus = "Aborted";

                        break;
                    }

                // fileCount moves on once per finished node. It is the index that every progress
                // list uses.
                variables.fileCount = variables.fileCount + 1;
            }
            // An empty status marks the end of the run for code that reads variables.exportStatus.
            variables.exportStatus = "";

        }




        
        //-----------------------------------------------------------------
       //-----------------------------------------------------------------
        public static void savetoMBOX()
        {
            // Only one writer is open at a time. It is disposed before the next node is handled,
            // after the last node, and in the outer catch, so each output file is closed before
            // another may be opened.
            MboxrdStorageWriter writer = null;
            try
            {
                
                foreach (Node n in variables.selectedFiles)
                {
                    if (variables.stopExport)
                    {
                        break;
                    }

                    // Disposing here closes the previous node's file before this node opens a path
                    // in append mode, which may be the same file.
                    if (writer != null)
                    {
                        writer.Dispose();
                    }
                    Aspose.Email.MailMessage mailmessage = null;
                    string destPath = null;
                    
                    // Here ext is always the export type itself in lower case, for example .mbox
                    // when exportType is MBOX.
                    variables.ext = "." + variables.exportType.ToLower();

                    if (variables.stopExport)
                    {
                        variables.exportStatus = "Aborted";

                        break;
                    }

                    variables.foldercount = variables.foldercount + 1;
                    variables.folder = n.FullPath;

                    if (n.Type == "dir")
                    {
                        variables.exportStatus = "In Progress";
                        variables.emailCount = 0;
                        variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
                        variables.totItemCountlist.Insert(variables.fileCount, n.EmailList.Count);
                        variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
                        variables.mboxfilesList.Insert(variables.fileCount, n.FullPath);
                        variables.fileCountdisp = variables.fileCountdisp + 1;

                        if (n.MSGCount > 0)
                        {
                            Log.WriteLog("\n");
                            Log.WriteLog("Folder : " + n.FullPath); 

                            destPath = variables.destination;
                            var subdirlist = n.Tag.Split(Path.DirectorySeparatorChar);
                            string exportPath= null;

                            // MBOX output mirrors Tag as plain directories. It writes one file per
                            // node inside the deepest directory, named after the node's file name
                            // without its extension, plus ext.
                            if (variables.exportType == "MBOX")
                            {
                                foreach (var subdir in subdirlist)
                                {
                                    if (subdir != variables.appleversion)
                                    {
                                        string text = null;
                                        if (subdir.ToLower().Contains(".mbox"))
                                        {
                                            text = subdir.Replace(".mbox", "");
                                        }
                                        else
                                        {
                                            text = subdir;
                                        }
                                        destPath = Path.Combine(destPath, text);

                                        if (!Directory.Exists(destPath))
                                        {
                                            Directory.CreateDirectory(destPath);
                                        }
                                    }
                                }
                                // For example, destination /out, Tag Inbox.mbox then Work, and a
                                // FullPath ending in Work.mbox give /out/Inbox/Work/Work.mbox.
                                exportPath = destPath + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(n.FullPath) + variables.ext;
                            }

                            else
                        {
                                // Other types build a tree in which each level is a directory with
                                // an .sbd suffix. The mailbox file for a level sits beside that
                                // directory, under the same name without the suffix.
                                foreach (var subdir in subdirlist)
                                {
                                    if (subdir != variables.appleversion)
                                    {
                                        string text = null;
                                        if (subdir.ToLower().Contains(".mbox"))
                                        {
                                            text = subdir.Replace(".mbox", "");
                                        }
                                        else
                                        {
                                            text = subdir;
                                        }
                                        destPath = Path.Combine(destPath, text + ".sbd");

                                        if (!Directory.Exists(destPath))
                                        {
                                            Directory.CreateDirectory(destPath);
                                        }
                                    }
                                }
                                // The last directory name is cut from destPath, and that name
                                // without its extension becomes the file name, so
                                // /out/Inbox.sbd/Work.sbd gives the mailbox file
                                // /out/Inbox.sbd/Work.
                                exportPath = Path.Combine(destPath.Replace(Path.GetFileName(destPath), ""), Path.GetFileNameWithoutExtension(destPath));
                            }

                            // An existing file is opened for append. Nodes that resolve to the
                            // same path therefore add to one mailbox, and a file left by an
                            // earlier run is extended rather than replaced.
                            if (File.Exists(exportPath) == false)
                            {
                                writer = new MboxrdStorageWriter(new FileStream(exportPath, FileMode.Create, FileAccess.Write), false);
                            }
                            else
                            {
                                writer = new MboxrdStorageWriter(new FileStream(exportPath, FileMode.Append, FileAccess.Write), false);
                            }

                            foreach (var message in n.EmailList)
                            {
                                try
                                {
                                    if (variables.stopExport)
                                    {
                                        variables.exportStatus = "Aborted";

                                        break;
                                    }

                                    if (variables.productType == "1" && variables.emailCount >= 25)
                                    {
                                        break;
                                    }
                                    mailmessage = Aspose.Email.MailMessage.Load(message);

                                    Aspose.Email.Mapi.MapiMessage.FromMailMessage(mailmessage);

                                    // Messages are appended to the open writer in EmailList order.
                                    // A message that fails to load or write is skipped silently
                                    // and is not counted.
                                    writer.WriteMessage(mailmessage);
                                    
                                    variables.item = mailmessage.Subject;

                                    variables.emailCount = variables.emailCount + 1;
                                    variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
                                    // This branch records the exported count as the item total
                                    // after each message, so the total grows with the count
                                    // instead of holding EmailList.Count.
                                    variables.totItemCountlist.Insert(variables.fileCount, variables.emailCount);
                                    variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
                                }

                                catch
                                {
                                }
                            }
                            Log.WriteLog("Total Messages Count : " + n.EmailList.Count);
                            Log.WriteLog("Converted Messages Count : " + variables.emailCount);
                            Log.WriteLog("---------------------------------------------------------------------------------");
                            variables.exportStatus = "Completed";
                        }

                        else
                        {
                            variables.exportStatus = "No Data";
                            variables.totExportedCountlist.Insert(variables.fileCount, 0);
                            variables.totItemCountlist.Insert(variables.fileCount, 0);
                            variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
                        }
                    }

                    else if (n.Type == "file")
                    {
                        {
                            Log.WriteLog("\n");
                            Log.WriteLog("File : " + n.FullPath);
                            variables.exportStatus = "In Progress";
                            variables.emailCount = 0;
                            variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
                            variables.totItemCountlist.Insert(variables.fileCount, variables.emailCount);
                            variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
                            variables.mboxfilesList.Insert(variables.fileCount, n.FullPath);
                            variables.fileCountdisp = variables.fileCountdisp + 1;

                            // For single-file nodes, all messages share one file. For MBOX it is a
                            // fixed-name file directly in destination. Otherwise it is a mailbox
                            // file beside a fixed-prefix .sbd directory named after the
                            // destination folder.
                            if (variables.exportType == "MBOX")
                            {
                                string exportPath = variables.destination + Path.DirectorySeparatorChar + "MineNix"+variables.ext;
                                if (File.Exists(exportPath) == false)
                                {
                                    writer = new MboxrdStorageWriter(new FileStream(exportPath, FileMode.Create, FileAccess.Write), false);
                                }
                                else
                                {
                                    writer = new MboxrdStorageWriter(new FileStream(exportPath, FileMode.Append, FileAccess.Write), false);
                                }
                            }

                            else
                            {
                                destPath = Path.Combine(variables.destination,"AppleMailWizard_" + Path.GetFileName(variables.destination) + ".sbd");
                                if (!Directory.Exists(destPath))
                                {
                                    Directory.CreateDirectory(destPath);
                                }

                                // Removing .sbd gives the mailbox path beside the directory. For a
                                // destination named out, the directory ends in _out.sbd and the
                                // file ends in _out, both with the same prefix.
                                string exportPath = destPath.Replace(".sbd", "");

                                if (File.Exists(exportPath) == false)
                                {
                                    writer = new MboxrdStorageWriter(new FileStream(exportPath, FileMode.Create, FileAccess.Write), false);
                                }

                                else
                                {
                                    try
                                    {
                                        writer = new MboxrdStorageWriter(new FileStream(exportPath, FileMode.Append, FileAccess.Write), false);
                                    }
                                    catch(Exception ex)
                                    {
                                        Console.WriteLine(ex);
                                    }
                                }
                            }

                            try
                            {


                                // As in save, this break ends the whole run. A failure below goes
                                // on to the next node without moving fileCount forward.
                                if (variables.stopExport)
                                {
                                    variables.exportStatus = "Aborted";

                                    break;
                                }

                                if (variables.productType == "1" && variables.emailCount >= 25)
                                {
                                    break;
                                }
                                mailmessage = Aspose.Email.MailMessage.Load(n.FullPath);

                                Aspose.Email.Mapi.MapiMessage.FromMailMessage(mailmessage);

                                writer.WriteMessage(mailmessage);

                                variables.item = mailmessage.Subject;
                                
                                variables.emailCount = variables.emailCount + 1;
                                variables.exportStatus = "Completed";
                                variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
                                variables.totItemCountlist.Insert(variables.fileCount, variables.emailCount);
                                variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
                                Log.WriteLog("Conversion Status : Success");
                                Log.WriteLog("-------------------------------------------------------------------------------------");
                            }

                            catch
                            {
                                continue;
                            }
                        }
                    }

                    if (variables.stopExport)
                    {
                        variables.exportStatus = "Aborted";

                        break;
                    }

                    variables.fileCount = variables.fileCount + 1;
                }
                // Closes the last node's output, since earlier writers were already disposed at
                // the top of the loop.
                if (writer != null)
                {
                    writer.Dispose();
                }
                variables.exportStatus = "";
            }

            catch (Exception ex)
            {
                // Any failure outside the per-message handlers ends the whole MBOX export, such as
                // a directory that cannot be created or a file that cannot be opened. The error is
                // written to the console and the open writer is closed.
                Console.WriteLine(ex);
                if (writer != null)
                {
                    writer.Dispose();
                }
            }
        }

        //-----------------------------------------------------------------
        //-----------------------------------------------------------------
        public static void convertmessages(Aspose.Email.MailMessage mailmessage, Aspose.Email.Mapi.MapiMessage mapiMsg, String filename, String destPath)
        {
            // Chooses the output by variables.ext, and Contains sends any extension that includes
            // eml down this branch. filename is the full target path built by
            // get_email_file_path_using_message, and destPath is the node's output folder, where
            // attachments are collected.
            if (variables.ext.Contains("eml"))
            {
                mailmessage.Save(filename, Aspose.Email.SaveOptions.DefaultEml);
            }
            
            else if (variables.ext == ".msg")
            {
                mailmessage.Save(filename, Aspose.Email.SaveOptions.DefaultMsg);
            }

            else if (variables.ext == ".mht")
            {
                // The MHT output starts with a header block of the message fields and uses the
                // DisplayAsOutlook layout. CheckBodyContentEncoding has Aspose check the body
                // encoding while saving.
                var options = new Aspose.Email.MhtSaveOptions()
                {
                    MhtFormatOptions = Aspose.Email.MhtFormatOptions.WriteHeader | Aspose.Email.MhtFormatOptions.DisplayAsOutlook,
                    CheckBodyContentEncoding = true
                };

                mailmessage.Save(filename, options);
            }
           
            else if (variables.ext == ".html")
            { 
                       
                // This HTML file is the final output for HTML export and the intermediate file for
                // PDF, DOC and TXT. It carries the header block and renders calendar events.
                var options = new Aspose.Email.HtmlSaveOptions
                {
                    HtmlFormatOptions = Aspose.Email.HtmlFormatOptions.WriteHeader | Aspose.Email.HtmlFormatOptions.RenderCalendarEvent,
                    CheckBodyContentEncoding = true
                };

                mailmessage.Save(filename, options);

                // Attachlist collects the names of all named attachments, separated by "; ". Below
                // it only decides whether there is anything to embed into a PDF.
                String Attachlist = String.Empty;

                // All messages written to the same destPath share one Attachments folder, which is
                // created on the first attachment.
                String attachPath = Path.Combine(destPath, "Attachments");
                
                try
                {
                    foreach (var attachment in Aspose.Email.Mapi.MapiMessage.FromMailMessage(mailmessage, MapiConversionOptions.UnicodeFormat).Attachments)
                    {

                        String fname = String.Empty;
                        // The name is taken from LongFileName, then DisplayName, then FileName. An
                        // attachment with none of these keeps an empty name and is left out of
                        // Attachlist.
                        if (attachment.LongFileName != null)
                            fname = attachment.LongFileName;
                        else if (attachment.DisplayName != null)
                            fname = attachment.DisplayName;
                        else if (attachment.FileName != null)
                            fname = attachment.FileName;

                        if (fname.Length > 0)
                        {
                            Attachlist = Attachlist + fname;
                            Attachlist = Attachlist + "; ";
                        }

                        // Characters that Windows forbids in file names, plus tab and newline,
                        // become underscores, so a:b?.txt is saved as a_b_.txt.
                        fname = fname.Trim();
                        fname = fname.Replace(':', '_');
                        fname = fname.Replace('*', '_');
                        fname = fname.Replace('?', '_');
                        fname = fname.Replace('>', '_');
                        fname = fname.Replace('<', '_');
                        fname = fname.Replace('|', '_');
                        fname = fname.Replace('"', '_');
                        fname = fname.Replace('\\', '_');
                        fname = fname.Replace('/', '_');
                        fname = fname.Replace('\t', '_');
                        fname = fname.Replace('\n', '_');
                        if (!Directory.Exists(attachPath))
                            Directory.CreateDirectory(attachPath);
     
                             string attpath = Path.Combine(attachPath, fname);
                            
                            // The name is split into stem and extension so that a number can go
                            // before the extension. If report.pdf exists, report_0.pdf is tried,
                            // then report_1.pdf, until a free name is found.
                            string fileextension = new FileInfo(attpath).Extension;
                            
                            string tempfileName = fname;
                            if (fileextension.Length > 0)
                                tempfileName = fname.Substring(0, fname.Length - fileextension.Length);
                            else
                                fileextension = "";
                                
                            var i = 0;
                            while (File.Exists(attpath))
                            {
                            attpath = attachPath + "/" + tempfileName + "_" + i + fileextension;
                            i++;
                            }
                        attachment.Save(attpath);
                        
                    }
                }
                catch
                {
                }
                        
                
                // For PDF, the HTML file is loaded with Aspose.Words and saved as PDF. iText then
                // reopens the PDF to embed attachments and, when productType is "1", to add the
                // watermark.
                if (variables.exportType == "PDF")
                {
                    if (filename.Length > 1)
                    {
                        string newfilePDF = "";
                        byte[] encbuff;
                        try
                        {
                            // The PDF takes the HTML name with .pdf in place of .html. If that
                            // file exists, the numbered form is appended to the full HTML name,
                            // for example a.html_0.pdf, then a.html_1.pdf.
                            newfilePDF = filename.Replace(".html", ".pdf");

                            var j = 0;

                            while (File.Exists(newfilePDF))
                            {
                                newfilePDF = filename + "_" + j + ".pdf";
                                j++;
                            }
                        }
                        catch
                        {
                            if (File.Exists(filename))

                            {
                                File.Delete(filename);
                            }
                        }

                        // The HTML written above is read back whole. If it cannot be read, the
                        // exception leaves convertmessages and reaches the caller's handler.
                        encbuff = File.ReadAllBytes(filename);

                        try
                        {
                            string html = Encoding.UTF8.GetString(encbuff);
                            // The decoded HTML is encoded again into a memory stream, which
                            // Aspose.Words loads with UTF-8 set in LoadOptions. A failed
                            // conversion is swallowed by the empty catch.
                            MemoryStream s = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(html));
                            StreamWriter x = new StreamWriter(s);
                            x.Write(html);
                            x.Flush();
                            
                            LoadOptions lo = new LoadOptions();
                            lo.Encoding = Encoding.UTF8;

                            var doc = new Aspose.Words.Document(s, lo);
                            doc.Save(newfilePDF, SaveFormat.Pdf);
                        }

                        catch 
                        {}

                        // The iText pass writes to a temp file next to the PDF. Its name drops the
                        // last four characters (.pdf) and adds 1.pdf, so a.pdf is stamped into
                        // a1.pdf.
                        var tempfilePDF = newfilePDF.Remove(newfilePDF.Length - 4);
                        tempfilePDF+= "1.pdf";

                        // The HTML intermediate is removed once the conversion has been tried,
                        // before iText opens the PDF.
                        if (File.Exists(filename))

                        {
                            File.Delete(filename);
                        }

                        PdfReader pdfReader = new PdfReader(newfilePDF);
                        // A reader and a writer together open the document in stamping mode. The
                        // existing pages are copied into the temp file, here as PDF 2.0, along
                        // with any changes made before Close.
                        PdfWriter pdfWriter = new PdfWriter(tempfilePDF, new WriterProperties().SetPdfVersion(PdfVersion.PDF_2_0));
                        PdfDocument document = new PdfDocument(pdfReader,pdfWriter);
                        new iText.Layout.Document(document);

                        try 
                        {
                            // Embedding happens only when embedAttach is set and this message had
                            // at least one named attachment. Every file then in the Attachments
                            // folder is embedded under its own name and deleted, and the emptied
                            // folder is removed.
                            if(variables.embedAttach && Attachlist.Length > 0)
                            {
                                var files = Directory.EnumerateFiles(attachPath, ".", SearchOption.AllDirectories);

                                foreach(string file in files)
                                {  
                                    var f = new FileInfo(file);
                                    byte[] bytes = File.ReadAllBytes(file);
                                    iText.Kernel.Pdf.Filespec.PdfFileSpec fs = iText.Kernel.Pdf.Filespec.PdfFileSpec.CreateEmbeddedFileSpec(document, bytes, null, f.Name, null, null, null);
                                    document.AddFileAttachment(f.Name, fs);
                                    
                                    if (File.Exists(file))

                                    {
                                    File.Delete(file);
                                    }

                                }

                                if(Directory.Exists(attachPath))
                                {
                                    // Directory.Delete without the recursive flag succeeds only on
                                    // an empty folder, which the loop above leaves behind once
                                    // every file is deleted.
                                    Directory.Delete(attachPath);
                                }
                            
                        }

                            // Close finishes the temp file. The temp file then replaces the
                            // original PDF under the original name, so later steps see one PDF.
                            document.Close();
                            File.Delete(newfilePDF);
                            File.Move(tempfilePDF,newfilePDF);
                            File.Delete(tempfilePDF);
                        
                            if (variables.productType == "1")
                            {
                                WaterMarkPdf(newfilePDF);
                            }

                        }
                        catch
                        {
                        }
                        
                    }
                }

                // DOC and TXT follow the same steps as PDF, with another Aspose.Words save format
                // and no iText pass. The HTML file is deleted afterwards, and extracted
                // attachments stay in the Attachments folder.
                if (variables.exportType == "DOC")
                {
                    if (filename.Length > 1)
                    {
                        string newfileDOC = "";
                        byte[] encbuff;

                        try
                        {
                            newfileDOC = filename.Replace(".html", ".doc");

                            var j = 0;

                            while (File.Exists(newfileDOC))
                            {
                                newfileDOC = filename + "_" + j + ".doc";
                                j++;
                            }
                        }
                        catch
                        {
                            if (File.Exists(filename))

                            {
                                File.Delete(filename);
                            }
                        }

                        encbuff = File.ReadAllBytes(filename);
                        try
                        {
                            string html = Encoding.UTF8.GetString(encbuff);
                            MemoryStream s = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(html));
                            StreamWriter x = new StreamWriter(s);
                            x.Write(html);
                            x.Flush();
                            LoadOptions lo = new LoadOptions();
                            lo.Encoding = Encoding.UTF8;
                            var doc = new Aspose.Words.Document(s, lo);
                            doc.Save(newfileDOC, SaveFormat.Doc);
                        }
                        catch
                        {}

                        if (File.Exists(filename))

                        {
                            File.Delete(filename);
                        }

                    }
                }

                if (variables.exportType == "TXT")
                {
                    if (filename.Length > 1)
                    {
                        string newfileTXT = "";
                        byte[] encbuff;

                        try
                        {
                            newfileTXT = filename.Replace(".html", ".txt");

                            var j = 0;

                            while (File.Exists(newfileTXT))
                            {
                                newfileTXT = filename + "_" + j + ".txt";
                                j++;
                            }
                        }
                        catch
                        {
                            if (File.Exists(filename))

                            {
                                File.Delete(filename);
                            }
                        }

                        encbuff = File.ReadAllBytes(filename);
                        try
                        {
                            string html = Encoding.UTF8.GetString(encbuff);
                            MemoryStream s = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(html));
                            StreamWriter x = new StreamWriter(s);
                            x.Write(html);
                            x.Flush();

                            LoadOptions lo = new LoadOptions();
                            lo.Encoding = Encoding.UTF8;

                            var doc = new Aspose.Words.Document(s, lo);
                            // SaveFormat.Text writes only the document's text, so the header block
                            // and body come out without HTML markup.
                            doc.Save(newfileTXT, SaveFormat.Text);
                        }

                        catch 
                        { }
                        if (File.Exists(filename))

                        {
                            File.Delete(filename);

                        }

                    }
                }

            }
                    

            else if (variables.ext == ".csv")
            {
               // For CSV, attachments are first extracted to the Attachments folder as in the HTML
               // branch. The message then becomes one row of a single CSV file in destPath.
               String Attachlist = String.Empty;

                String attachPath = Path.Combine(destPath, "Attachments");


                try
                {

                    foreach (var attachment in Aspose.Email.Mapi.MapiMessage.FromMailMessage(mailmessage, MapiConversionOptions.UnicodeFormat).Attachments)
                    {

                        String fname = String.Empty;
                        if (attachment.LongFileName != null)
                            fname = attachment.LongFileName;
                        else if (attachment.DisplayName != null)
                            fname = attachment.DisplayName;
                        else if (attachment.FileName != null)
                            fname = attachment.FileName;

                        if (fname.Length > 0)
                        {
                            Attachlist = Attachlist + fname;
                            Attachlist = Attachlist + "; ";
                        }

                        fname = fname.Trim();
                        fname = fname.Replace(':', '_');
                        fname = fname.Replace('*', '_');
                        fname = fname.Replace('?', '_');
                        fname = fname.Replace('>', '_');
                        fname = fname.Replace('<', '_');
                        fname = fname.Replace('|', '_');
                        fname = fname.Replace('"', '_');
                        fname = fname.Replace('\\', '_');
                        fname = fname.Replace('/', '_');
                        fname = fname.Replace('\t', '_');
                        fname = fname.Replace('\n', '_');
                        if (!Directory.Exists(attachPath))
                            Directory.CreateDirectory(attachPath);

                        string attpath = Path.Combine(attachPath, fname);

                        string fileextension = new FileInfo(attpath).Extension;

                        string tempfileName = fname;
                        if (fileextension.Length > 0)
                            tempfileName = fname.Substring(0, fname.Length - fileextension.Length);
                        else
                            fileextension = "";

                        var i = 0;
                        while (File.Exists(attpath))
                        {
                            attpath = attachPath + "/" + tempfileName + "_" + i + fileextension;
                            i++;
                        }
                        attachment.Save(attpath);

                    }
                   
                }
                catch
                {
                }

                // One CSV file per output folder collects every message. Its header of eight
                // columns is written only when the file is first created.
                string strFilePath = Path.Combine(destPath, "MineNix"+ variables.ext);
                
                if (!File.Exists(strFilePath))
                {
                    string headerString = "\"Date\",\"Subject\",\"Body\",\"From:\",\"To:\",\"CC:\",\"Attachments:\",\"Attachments Path:\"";
                    File.WriteAllText(strFilePath, headerString, Encoding.UTF8);
                }

                {
                    string csvString = string.Empty;
                    try
                    {
                        // A failure while building or appending the row is swallowed, so save
                        // still counts the message as exported.
                        csvString = GetCSVStringFromEmail(mapiMsg, mailmessage,attachPath);

                        // Each row is preceded by a line break rather than followed by one, so the
                        // header needs no trailing break and the file never ends with an empty
                        // line.
                        File.AppendAllText(strFilePath, "\r\n");
                        File.AppendAllText(strFilePath, csvString);

                    }
                    catch
                {
                }
                }
            }
        }
        //----------------------------------------------------

        
        public static void savetoPST()
        {
            try
            {

                PersonalStorage writer = null;
                 
                // All nodes go into one PST with a fixed file name in destination. An existing
                // file is opened and added to; otherwise a new Unicode PST is created.
                string exportPath = variables.destination + Path.DirectorySeparatorChar + "MineNixConvertedPST.pst";

                if (File.Exists(exportPath) == false)
                {
                    writer = PersonalStorage.Create(exportPath, FileFormatVersion.Unicode);
                }

                else
                {
                    writer = PersonalStorage.FromFile(exportPath);
                }


                foreach (Node n in variables.selectedFiles)
                {
                    if (variables.stopExport)
                        {
                            break;
                        }

                    variables.foldercount = variables.foldercount + 1;
                    variables.folder = n.FullPath;

                    if (n.Type == "dir")
                    {
                        variables.exportStatus = "In Progress";
                        variables.emailCount = 0;
                        variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
                        variables.totItemCountlist.Insert(variables.fileCount, n.EmailList.Count);
                        variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
                        variables.mboxfilesList.Insert(variables.fileCount, n.FullPath);
                        variables.fileCountdisp = variables.fileCountdisp + 1;

                        if (n.MSGCount > 0)
                        {
                            Log.WriteLog("\n");
                            Log.WriteLog("Folder : " + n.FullPath);

                            // The walk starts at the store's root for every node and descends one
                            // folder per Tag segment. It reuses a folder that already exists under
                            // that name and adds one otherwise, so nodes that share a path prefix
                            // share PST folders.
                            parentfolder = writer.RootFolder;
                            foreach (var subdir in n.Tag.Split(Path.DirectorySeparatorChar))
                            {
                                if (subdir != variables.appleversion)
                                {

                                    string text = null;
                                    if (subdir.ToLower().Contains(".mbox"))
                                    {
                                        text = subdir.Replace(".mbox", "");
                                    }
                                    else
                                    {
                                        text = subdir;
                                    }
                                    Aspose.Email.Storage.Pst.FolderInfo folder = parentfolder.GetSubFolder(text);
                                    if (folder == null)
                                    {
                                        rootfolder = parentfolder.AddSubFolder(text);
                                    }

                                    else
                                    {
                                        rootfolder = folder;
                                    }

                                    parentfolder = rootfolder;
                                }
                            }

                            foreach (var message in n.EmailList)
                            {
                                try
                                {
                                    if (variables.stopExport)
                                    {
                                        variables.exportStatus = "Aborted";

                                        break;
                                    }
                                    if (variables.productType == "1" && variables.emailCount >= 25)
                                    {
                                        break;
                                    }

                                    Aspose.Email.MailMessage mailmessage = Aspose.Email.MailMessage.Load(message);
                                    Aspose.Email.Mapi.MapiMessage mapiMsg = Aspose.Email.Mapi.MapiMessage.FromMailMessage(mailmessage);

                                    variables.item = mailmessage.Subject;

                                    // Messages are added to the deepest folder of the walk as MAPI
                                    // messages. A failure is written to the console, and the
                                    // message is skipped without being counted.
                                    parentfolder.AddMessage(mapiMsg);

                                    variables.emailCount = variables.emailCount + 1;

                                    variables.exportStatus = "Completed";
                                    variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
                                    variables.totItemCountlist.Insert(variables.fileCount, variables.emailCount);
                                    variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
                                }

                                catch (Exception e)
                                {
                                    Console.WriteLine(e);
                                }

                            }
                            Log.WriteLog("Total Messages Count : " + n.EmailList.Count);
                            Log.WriteLog("Converted Messages Count : " + variables.emailCount);
                            Log.WriteLog("---------------------------------------------------------------------------------");
                        }

                        else
                        {
                            variables.exportStatus = "No Data";
                            variables.totExportedCountlist.Insert(variables.fileCount, 0);
                            variables.totItemCountlist.Insert(variables.fileCount, 0);
                            variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
                        }

                    }
        

         //------------------------------------------------
                    else if (n.Type == "file")
                    {
                        {
                            Log.WriteLog("\n");
                            Log.WriteLog("File : " + n.FullPath);
                            variables.exportStatus = "In Progress";
                            variables.emailCount = 0;
                            variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
                            variables.totItemCountlist.Insert(variables.fileCount, variables.emailCount);
                            variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
                            variables.mboxfilesList.Insert(variables.fileCount, n.FullPath);
                            variables.fileCountdisp = variables.fileCountdisp + 1;

                            try
                                {

                                    if (variables.stopExport)
                                    {
                                        variables.exportStatus = "Aborted";

                                        break;
                                    }

                                if (variables.productType == "1" && variables.emailCount >= 25)
                                {
                                    break;
                                }

                                // Single-file nodes all go into one fixed-name subfolder directly
                                // under the root, which is created on first use and found by name
                                // after that.
                                Aspose.Email.Storage.Pst.FolderInfo folder = writer.RootFolder.GetSubFolder("AppleMail Messages");

                                if (folder == null)

                                    {
                                        rootfolder = writer.RootFolder.AddSubFolder("AppleMail Messages");
                                    }

                                else
                                    {
                                        rootfolder = folder;
                                    }

                                parentfolder = rootfolder;

                                Aspose.Email.MailMessage mailmessage = Aspose.Email.MailMessage.Load(n.FullPath);
                                Aspose.Email.Mapi.MapiMessage mapiMsg = Aspose.Email.Mapi.MapiMessage.FromMailMessage(mailmessage);
                                
                                variables.item = mailmessage.Subject;

                                parentfolder.AddMessage(mapiMsg);

                                variables.emailCount = variables.emailCount + 1;
                                variables.exportStatus = "Completed";
                                variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
                                variables.totItemCountlist.Insert(variables.fileCount, variables.emailCount);
                                variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
                                Log.WriteLog("Conversion Status : Success");
                                Log.WriteLog("-------------------------------------------------------------------------------------");
                                }

                            catch
                                {
                                    // As in save, continue skips the fileCount increment for a
                                    // file node that failed.
                                    continue;
                                }
                        }
                    }

                    if (variables.stopExport)
                    {
                        variables.exportStatus = "Aborted";

                        break;
                    }

                    variables.fileCount = variables.fileCount + 1;

                }

                // Disposing the store closes the PST file. The outer catch only logs, so any
                // failure above ends the whole PST export.
                if (writer != null)
                {
                    writer.Dispose();
                }

                variables.exportStatus = "";
            }

            catch(Exception e)
            {
                Console.WriteLine(e);
            }

        } 

     //------------------------------------------------

        public static void savetoImap()
        {

            // Expects variables.imapClient to be ready for use. The run's root folder, named
            // variables.rootname, is looked up once and created if missing. The result of
            // ListFolders is not kept.
            String imapRoot = variables.rootname;

                // This local rootfolder is an ImapFolderInfo and hides the static PST field of the
                // same name inside this method.
                Aspose.Email.Clients.Imap.ImapFolderInfo rootfolder = null;

                variables.imapClient.ExistFolder(imapRoot, out rootfolder);

                if (rootfolder == null)
                {
                
                    variables.imapClient.CreateFolder(imapRoot);
                    variables.imapClient.ListFolders(imapRoot);
                    imapParent = imapRoot;
                }

                else
                {
                    imapParent = rootfolder.Name;
                }
            
            
            foreach (Node n in variables.selectedFiles)
            {
                if(variables.stopExport)
                {
                    break;
                }

                Aspose.Email.MailMessage mailmessage = null;

                variables.foldercount = variables.foldercount + 1;
                variables.folder = n.FullPath;
                

                if (n.Type == "dir")
                {
                    variables.exportStatus = "In Progress";
                    variables.emailCount = 0;
                    variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
                    variables.totItemCountlist.Insert(variables.fileCount, n.EmailList.Count);
                    variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
                    variables.mboxfilesList.Insert(variables.fileCount, n.FullPath);
                    variables.fileCountdisp = variables.fileCountdisp + 1;

                    if(n.MSGCount>0)
                    {
                    Log.WriteLog("\n");
                    Log.WriteLog("Folder : " + n.FullPath);
                    Aspose.Email.Clients.Imap.ImapFolderInfo folder = null;

                    // The chain starts again at the root for each node, and each segment is joined
                    // with / as the hierarchy delimiter, for example root/Inbox/Work.
                    imapSubParent = imapParent;

                    foreach (var subdir in n.Tag.Split(Path.DirectorySeparatorChar))
                    {

                        string text = null;

                        if (subdir != variables.appleversion)
                        {
                            {
                                // Double spaces are collapsed to single spaces first. Because the
                                // checks are chained, a segment that has a double space keeps any
                                // .mbox suffix.
                                if (subdir.Contains("  "))
                                {
                                    var imapsubdir = subdir.Replace("  ", " ");
                                    text = imapSubParent + "/" + imapsubdir;
                                }

                                else if (subdir.ToLower().Contains(".mbox"))
                                {
                                    var imapsubdir = subdir.Replace(".mbox", "");
                                    text = imapSubParent + "/" + imapsubdir;
                                }

                                else
                                {
                                    text = imapSubParent + "/" + subdir;
                                }

                                // ExistFolder reports a missing folder as null through its out
                                // parameter. The root is selected before CreateFolder, and the new
                                // full name becomes the parent for the next segment.
                                variables.imapClient.ExistFolder(text, out folder);

                                if (folder == null)
                                {
                                    variables.imapClient.SelectFolder(imapRoot);
                                    variables.imapClient.CreateFolder (text);
                                    imapSubParent = text;
                                }
                                
                                else
                                {
                                    imapSubParent = folder.Name;
                                }
                                
                            }

                        }
                    }
                    foreach (var message in n.EmailList)
                        {
                            try {
                                if (variables.stopExport)
                                {
                                    variables.exportStatus = "Aborted";

                                    break;
                                }

                                if (variables.productType == "1" && variables.emailCount >= 25)
                                {
                                    break;
                                }
                                mailmessage = Aspose.Email.MailMessage.Load(message);

                                Aspose.Email.Mapi.MapiMessage.FromMailMessage(mailmessage);

                                variables.item = mailmessage.Subject;

                                // Each message is uploaded into the deepest folder of the chain.
                                // Failures are swallowed and not counted.
                                variables.imapClient.AppendMessage(imapSubParent, mailmessage);
                                
                                variables.emailCount = variables.emailCount + 1;
                                variables.exportStatus = "Completed";
                                variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
                                variables.totItemCountlist.Insert(variables.fileCount, variables.emailCount);
                                variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
                            }
                            catch
                            {
                            }
                        }
                    Log.WriteLog("Total Messages Count : " + n.EmailList.Count);
                    Log.WriteLog("Converted Messages Count : " + variables.emailCount);
                    Log.WriteLog("---------------------------------------------------------------------------------");
                    }

                    else
                    {
                        variables.exportStatus = "No Data";
                        variables.totExportedCountlist.Insert(variables.fileCount, 0);
                        variables.totItemCountlist.Insert(variables.fileCount, 0);
                        variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
                    }

                }

                else if (n.Type == "file")
                {
                    {
                        Log.WriteLog("\n");
                        Log.WriteLog("File : " + n.FullPath);
                        variables.exportStatus = "In Progress";
                        variables.emailCount = 0;
                        variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
                        variables.totItemCountlist.Insert(variables.fileCount, variables.emailCount);
                        variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
                        variables.mboxfilesList.Insert(variables.fileCount, n.FullPath);
                        variables.fileCountdisp = variables.fileCountdisp + 1;

                        try
                            {
                                if (variables.stopExport)
                                {
                                    variables.exportStatus = "Aborted";

                                break;
                            }

                            if (variables.productType == "1" && variables.emailCount >= 25)
                            {
                                break;
                            }

                            // Single-file nodes go to one fixed-name folder. The name carries no
                            // root prefix, so it is looked up and created at the server's top
                            // level rather than under the run's root.
                            string text = "AppleMail Messages";

                            Aspose.Email.Clients.Imap.ImapFolderInfo folder = null;

                            variables.imapClient.ExistFolder(text, out folder);

                            if (folder == null)
                            {
                                   variables.imapClient.SelectFolder(imapRoot);
                                variables.imapClient.CreateFolder (text);
                                 imapSubParent = text;
                            }

                            else
                            {
                                imapSubParent = folder.Name;
                            }

                            mailmessage = Aspose.Email.MailMessage.Load(n.FullPath);

                            Aspose.Email.Mapi.MapiMessage.FromMailMessage(mailmessage);

                            variables.item = mailmessage.Subject;

                            variables.imapClient.AppendMessage (imapSubParent, mailmessage);

                            variables.emailCount = variables.emailCount + 1;
                            variables.exportStatus = "Completed";
                            variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
                            variables.totItemCountlist.Insert(variables.fileCount, variables.emailCount);
                            variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
                            Log.WriteLog("Conversion Status : Success");
                            Log.WriteLog("-------------------------------------------------------------------------------------");
                        }

                        catch
                            {
                                continue;
                            }

                    }
                }

                    if (variables.stopExport)
                    {
                        variables.exportStatus = "Aborted";

                        break;
                    }

                variables.fileCount = variables.fileCount + 1;
            }

           
            variables.exportStatus = "";

            
        }




        //-----------------------------------------------------------------------------------

        public static string get_email_file_path_using_message(MapiMessage msg, int message_num, string folder_name)

        {
            
            // Builds the full path for one message file: the folder, the platform separator, a
            // descriptive name from the chosen pattern, and a tail of [message_num] plus ext.
            char[] invalid = System.IO.Path.GetInvalidFileNameChars();
           
            // The tail for message 3 with ext .eml is [3].eml. Its length plus one is passed as
            // pad_len, so the name builder leaves room for the tail and the separator.
            string file_name = "[" + message_num + "]" + variables.ext;

            string email = "";
            string subject = "";
            // A missing sender address or subject becomes an empty string, so the name builder
            // never receives null.
            if (msg.SenderSmtpAddress != null)
                email = msg.SenderSmtpAddress;

            if (msg.Subject != null)
                 subject = msg.Subject;

            string unique_name =
                   get_email_file_name(email, subject, msg.DeliveryTime, folder_name.Length,
                                       file_name.Length + 1, message_num);

            // Characters the platform reports as invalid in file names become underscores. This
            // runs after the name is built, so it also covers the colons of a time format where
            // colons are invalid.
            foreach (char ch in invalid)
                unique_name = unique_name.Replace(ch.ToString(), "_");

            // The name is shortened one character at a time from its end until name plus tail fit
            // in 255 UTF-8 bytes, the usual limit for one path component. The tail is never cut,
            // so the message number always stays.
            while (Encoding.UTF8.GetByteCount(unique_name + file_name) > 255)
                unique_name = unique_name.Remove(unique_name.Length - 1);


            // folder_name is used exactly as passed in, and the separator is the platform's own.
            return folder_name + Path.DirectorySeparatorChar + unique_name + file_name;
        }



        /// <summary>
        /// Returns the descriptive part of a file name, built from sender, subject and delivery
        /// date as selected by variables.nameType. For most patterns the subject is trimmed so that
        /// folder, name and tail stay within max_len characters. The two lengths passed in are the
        /// folder path length and the tail length plus one.
        /// </summary>
        public static string get_email_file_name(string msg_from, string msg_subject, DateTime msg_date,
                                         int folder_name_len, int pad_len, int count)

        {

            string full_str = "";
            int subj_len = msg_subject.Length;
            int count_len = 10; //Fix for max count of 2147483647

            int max_len = 259; // max string - 260

            // Pattern 0 is the subject followed by the date as day-month-year.
            if (variables.nameType == 0)
            {
                // diff is how many characters the total would go over max_len. For example, a
                // 200-character folder, pad_len 9 and an 80-character subject give 200 + 9 + 80 -
                // 259 = 30, so only the first 50 subject characters are kept. Math.Max stops the
                // length from going negative when diff is larger than the subject.
                int diff = folder_name_len + pad_len + subj_len - max_len;
                string date_str = msg_date.ToString("dd-MM-yyyy");

                if (diff <= 0)
                    full_str = msg_subject + "-" + date_str;
                else
                    full_str = msg_subject.Substring(0, Math.Max(0, subj_len - diff)) + "-" + date_str;

            }

            else if (variables.nameType == 1)
            {
                int diff = folder_name_len + pad_len + subj_len + count_len + 1 - max_len;
                string date_str = msg_date.ToString("yyyy-MM-dd");


                if (diff <= 0)
                    full_str = msg_from + "-" + msg_subject + "-" + date_str;
                else
                    full_str = msg_from + "-" + msg_subject.Substring(0, Math.Max(0, subj_len - diff)) + "-" + date_str;

            }

            else if (variables.nameType == 2)
            {
                // This pattern and patterns 3, 4, 7 and 8 count sender and subject plus count_len
                // and two separators against max_len. Only the subject is shortened, and the
                // sender is always kept whole.
                int diff = folder_name_len + pad_len + msg_from.Length + subj_len + count_len + 2 - max_len;
                string date_str = msg_date.ToString("dd-MM-yyyy");


                if (diff <= 0)
                    full_str = msg_from + "-" + msg_subject + "-" + date_str;
                else
                    full_str = msg_from + "-" + msg_subject.Substring(0, Math.Max(0, subj_len - diff)) + "-" + date_str;

            }

            else if (variables.nameType == 3)
            {
                int diff = folder_name_len + pad_len + msg_from.Length + subj_len + count_len + 2 - max_len;
                string date_str = msg_date.ToString("dd-MM-yyyy");


                if (diff <= 0)
                    full_str = date_str + "-" + msg_from + "-" + msg_subject;
                else
                    full_str = date_str + "-" + msg_from + "-" + msg_subject.Substring(0, Math.Max(0, subj_len - diff));

            }

            else if (variables.nameType == 4)
            {
                int diff = folder_name_len + pad_len + msg_from.Length + subj_len + count_len + 2 - max_len;
                // This pattern includes the time with colons. The caller's invalid-character pass
                // then turns them into underscores wherever the platform forbids colons.
                string date_str = msg_date.ToString("yyyy-MM-dd HH:mm:ss");


                if (diff <= 0)
                    full_str = date_str + "-" + msg_from + "-" + msg_subject;
                else
                    full_str = date_str + "-" + msg_from + "-" + msg_subject.Substring(0, Math.Max(0, subj_len - diff));

            }
            else if (variables.nameType == 5)
            {
                // Patterns 5 and 6 use date and time to the minute, either alone or after the
                // sender, and skip the length estimate. Two messages from the same minute still
                // differ by their [n] tail.
                string date_str = msg_date.ToString("yyyy-MM-dd-HHmm");


                    full_str = date_str;

            }

            else if (variables.nameType == 6)
            {
                string date_str = msg_date.ToString("yyyy-MM-dd-HHmm");


                    full_str = msg_from + "-" + date_str;

            }


            else if (variables.nameType == 7)
            {
                int diff = folder_name_len + pad_len + msg_from.Length + subj_len + count_len + 2 - max_len;
                // Pattern 7 puts the month first and the sender last, so a shortened subject sits
                // between the date and the sender.
                string date_str = msg_date.ToString("MM-dd-yyyy");


                if (diff <= 0)
                    full_str = date_str +"-" + msg_subject + "-" + msg_from;
                else
                    full_str = date_str + "-" + msg_subject.Substring(0, Math.Max(0, subj_len - diff)) + "-" + msg_from;

            }


            else if (variables.nameType == 8)
            {
                int diff = folder_name_len + pad_len + msg_from.Length + subj_len + count_len + 2 - max_len;
                string date_str = msg_date.ToString("yyyy-MM-dd");


                if (diff <= 0)
                    full_str = date_str + "-" + msg_from + "-" + msg_subject;
                else
                    full_str = date_str + "-" + msg_from + "-" + msg_subject.Substring(0, Math.Max(0, subj_len - diff)) ;

            }

            else if (variables.nameType == 9)
            {

                // Pattern 9, like any nameType not handled above, gives an empty name, so the file
                // is named only by its [n] tail.
                full_str = "";

            }

            return full_str;
        }
        //-----------------------------------------------------------------------------------

        public static void WaterMarkPdf(string strFile)
        {


            //Generating temp output file path
            string strtempFile = strFile.Remove(strFile.Length - 4);
            // The temp name follows the same rule as in convertmessages, so a.pdf is stamped into
            // a1.pdf, which then replaces a.pdf.
            strtempFile += "1.pdf";

            //Instantiating PdfReader and PdfDocument instance
            var document = new PdfDocument(new PdfReader(strFile), new PdfWriter(strtempFile));

            //Accessing pages of input PDF file
            PdfCanvas canvas = new PdfCanvas(document.GetFirstPage().NewContentStreamBefore(), new PdfResources(), document);

            //Instantiating PdfFont object
            PdfFont font = PdfFontFactory.CreateFont(FontProgramFactory.CreateFont(FontConstants.HELVETICA));

                // Every page gets a red paragraph in Helvetica at size 35, drawn after the page's
                // existing content. It is centred at x 297 and y 450, top-aligned, with no
                // rotation.
                int total_page = document.GetNumberOfPages();

                for (int i = 1; i <= total_page; i++)

                {
                    PdfCanvas pageCanvas = new PdfCanvas(
                       document.GetPage(i));
                    pageCanvas.SetFillColor(iText.Kernel.Colors.ColorConstants.RED);
                    iText.Layout.Element.Paragraph watermark =
                       new iText.Layout.Element.Paragraph("MineNix Demo Version").SetFont(font)
                          .SetFontSize(35);

                    // SaveState and RestoreState enclose the half-opacity setting, so it applies
                    // only to the watermark and not to later drawing on the page.
                    pageCanvas.SaveState();
                    PdfExtGState gs = new PdfExtGState();
                    gs.SetFillOpacity(0.5f);
                    pageCanvas.SetExtGState(gs);
                    // The layout canvas uses the document's default page size, not each page's own
                    // size.
                    iText.Layout.Canvas c = new iText.Layout.Canvas(pageCanvas, document, document.GetDefaultPageSize());
                    c.ShowTextAligned(watermark, 297, 450, 1,
                       iText.Layout.Properties.TextAlignment.CENTER,
                       iText.Layout.Properties.VerticalAlignment.TOP, 0);
                    pageCanvas.RestoreState();

                }

                //Closing the document
                document.Close();

                //Delete input.pdf file
                File.Delete(strFile);

                //Rename watermark.pdf to input.pdf 
                File.Move(strtempFile, strFile);

                //Delete watermark.pdf (temp) file
                File.Delete(strtempFile);
        }
            

        //-----------------------------------------------------------


        public static string GetCSVStringFromEmail(Aspose.Email.Mapi.MapiMessage mapiMessageObj, Aspose.Email.MailMessage mailMessageObj, string strFolderPath)
        {
            // Builds one CSV row. Each field is wrapped in double quotes and followed by a comma,
            // so the row ends with a trailing comma. Each field has its own try, so a missing
            // value such as a null subject gives an empty quoted field and later columns stay
            // aligned.
            string csvRecord = string.Empty;

            try
            {
                char objDqChar = '"';
                char objCommaChar = ',';
                //fetching email delivery time
                try
                {
                    DateTime objDelDate = mapiMessageObj.DeliveryTime;
                    // DateTime.ToString without a format follows the current culture, so the date
                    // text depends on the machine's regional settings.
                    csvRecord += objDqChar + objDelDate.ToString() + objDqChar + objCommaChar;
                }
                catch
                {
                    csvRecord += objDqChar + objDqChar + objCommaChar;
                }

                //fetching the email subject
                try
                {
                    // Quotes in the subject are doubled, the usual CSV escape, so commas and
                    // quotes inside it stay within the one field.
                    csvRecord += objDqChar + mapiMessageObj.Subject.Replace("\"", "\"\"") + objDqChar + objCommaChar;
                }
                catch
                {
                    csvRecord += objDqChar + objDqChar + objCommaChar;
                }

                //fetching the email body.
                try
                {
                    // Quotes are removed from the body rather than doubled, and the body is cut to
                    // 32500 characters. Line breaks are kept inside the quoted field.
                    string strEmailBodyString = mapiMessageObj.Body;
                    strEmailBodyString = strEmailBodyString.Replace("\"", "");
                    if (strEmailBodyString.Length > 32500)
                    {
                        strEmailBodyString = strEmailBodyString.Remove(32500);
                    }
                    csvRecord += objDqChar + strEmailBodyString + objDqChar + objCommaChar;
                }
                catch
                {
                    csvRecord += objDqChar + objDqChar + objCommaChar;
                }

                //fetching email sender email address.
                try
                {
                    string strSenderString = mapiMessageObj.SenderEmailAddress;
                    // Sender, To and CC drop quotes and turn commas into semicolons, so a list
                    // written as a, b becomes a; b.
                    strSenderString = strSenderString.Replace("\"", "");
                    strSenderString = strSenderString.Replace(",", ";");
                    csvRecord += objDqChar + strSenderString + objDqChar + objCommaChar;
                }
                catch
                {
                    csvRecord += objDqChar + objDqChar + objCommaChar;
                }

                //fetching the email to address
                try
                {
                    string strEmailToAddress = mapiMessageObj.DisplayTo;
                    strEmailToAddress = strEmailToAddress.Replace("\"", "");
                    strEmailToAddress = strEmailToAddress.Replace(",", ";");
                    csvRecord += objDqChar + strEmailToAddress + objDqChar + objCommaChar;
                }
                catch
                {
                    csvRecord += objDqChar + objDqChar + objCommaChar;
                }

                //fetching the cc address from email.
                try
                {
                    string strEmailCcAddress = mapiMessageObj.DisplayCc;
                    strEmailCcAddress = strEmailCcAddress.Replace("\"", "");
                    strEmailCcAddress = strEmailCcAddress.Replace(",", ";");
                    csvRecord += objDqChar + strEmailCcAddress + objDqChar + objCommaChar;
                }
                catch
                {
                    csvRecord += objDqChar + objDqChar + objCommaChar;
                }

                //fetching the attachments list from the email.
                string strAttachments = string.Empty;

                try
                {
                    // Attachment names follow the same LongFileName, DisplayName, FileName order
                    // as convertmessages. Only named attachments are listed and saved.
                    foreach (MapiAttachment a in mapiMessageObj.Attachments)
                    {
                        
                        String fname = String.Empty;
                        if (a.LongFileName != null)
                            fname = a.LongFileName;
                        else if (a.DisplayName != null)
                            fname = a.DisplayName;
                        else if (a.FileName != null)
                            fname = a.FileName;

                        if (fname.Length > 0)
                        {
                            // The listed name keeps its original characters, with quotes doubled,
                            // while the saved copy uses the cleaned name.
                            strAttachments += fname.Replace("\"", "\"\"");
                            strAttachments += "; ";

                        fname = fname.Trim();
                        fname = fname.Replace(':', '_');
                        fname = fname.Replace('*', '_');
                        fname = fname.Replace('?', '_');
                        fname = fname.Replace('>', '_');
                        fname = fname.Replace('<', '_');
                        fname = fname.Replace('|', '_');
                        fname = fname.Replace('"', '_');
                        fname = fname.Replace('\\', '_');
                        fname = fname.Replace('/', '_');
                        fname = fname.Replace('\t', '_');
                        fname = fname.Replace('\n', '_');

                            try
                            {
                                // Each attachment is saved directly as folder/name with no number
                                // added. A save that fails is ignored, and the name stays in the
                                // list.
                                string strAttachmentPath = strFolderPath + "/" + fname;

                                a.Save(strAttachmentPath);
                            }

                            catch (Exception)
                            {
                            }
                        }

                    }

                    csvRecord += objDqChar + strAttachments + objDqChar + objCommaChar;
                }
                catch (Exception)
                {
                    csvRecord += objDqChar + objDqChar + objCommaChar;
                }

                try
                {
                    // The Attachments Path column is filled only when at least one name was
                    // listed. Otherwise the row ends after the attachment names and has one field
                    // fewer than the header.
                    if (strAttachments.Length > 0)
                    {
                        csvRecord += objDqChar + strFolderPath.Replace("\"", "\"\"") + objDqChar + objCommaChar;
                        return csvRecord;
                    }
                    else
                    {
                        return csvRecord;
                    }
                }
                catch (Exception)
                {
                    return csvRecord;
                }
            }
            catch (Exception)
            {
                return csvRecord;
            }

        }
}
}
