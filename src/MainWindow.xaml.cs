using System.Collections;
using System.IO;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Controls;
using MsgKit;
using Task = System.Threading.Tasks.Task;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Velnotec
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Poll-loop counter: the fetch loop repeats while it stays below 10, and Stop sets it to
        /// 10 to end the loop.
        /// </summary>
        private long cnt = 0;
        /// <summary>
        /// Rows moved into Outlook by the latest poll. It is reset to 0 at the start of each poll
        /// and decides the length of the next pause.
        /// </summary>
        private int importedCount = 0;
        /// <summary>
        /// Message id kept between polls and stored as the third field of settings.txt. Empty means
        /// no id is sent to the server.
        /// </summary>
        private string lastMsg = "";
        /// <summary>
        /// Set false at the start of a poll and true when the poll ends, so the fetch loop can wait
        /// for a poll it does not await.
        /// </summary>
        private bool is_done = false;            
        /// <summary>
        /// Keeps a second fetch loop from starting while one is running.
        /// </summary>
        private bool is_running = false;
        private string mailboxname = "";
        private string fldName = "";
        /// <summary>
        /// One HttpClient is reused for every poll instead of one per request.
        /// </summary>
        private static readonly HttpClient sharedClient = new();
        // Private static members to hold your cached Outlook objects
        static Microsoft.Office.Interop.Outlook.Application? outlookApp = null;
        /// <summary>
        /// These caches are static, so every window instance shares them and they survive across
        /// polls. The selection handlers reset the mailbox and folder entries so those are looked
        /// up again.
        /// </summary>
        static Microsoft.Office.Interop.Outlook.NameSpace? mapiNamespace = null;
        static Microsoft.Office.Interop.Outlook.Folder? targetMailbox = null;
        static Microsoft.Office.Interop.Outlook.Folder? velnotecFolder = null;
        /// <summary>
        /// Restores the saved mailbox, folder and last message id, then fills the mailbox list from
        /// Outlook.
        /// </summary>
        public MainWindow()
        {            
            InitializeComponent();
            string frmFile = readFile();
            if (!frmFile.Equals(""))
            {
                int i = 0;
                // Fields are taken by position. For "mbx;jobs;1234" the mailbox is mbx, the folder
                // jobs and the last id 1234. Missing fields keep their empty defaults and extra
                // fields are ignored.
                foreach (string el in frmFile.Split(';'))
                {
                    if (i == 0)
                        mailboxname = el;
                    if (i == 1)
                        fldName = el;
                    if (i == 2)
                        lastMsg = el;
                    i++;
                }
            }
            System.Diagnostics.Debug.WriteLine("MailBox Name: " + mailboxname);
            // Wrap Outlook Interop calls in a try-catch block
            try
            {
                // Check if the Outlook Application object is already cached
                if (outlookApp == null)
                {
                    // Uses the Outlook COM class ID directly as a string GUID
                    // This GUID (0006F03A-0000-0000-C000-000000000046) is the standard CLSID for Outlook.Application.
                    outlookApp = (Microsoft.Office.Interop.Outlook.Application)Activator.CreateInstance(
                        Type.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046"))
                    );
                }

                // Get the MAPI Namespace from the cached application
                if (mapiNamespace == null)
                {
                    // GetNamespace runs only on first use; later windows reuse the cached
                    // namespace.
                    mapiNamespace = outlookApp.GetNamespace("MAPI");
                }
                // Combo box gets a list of all mailboxes to capture from
                // example: a mailbox account as a root folder of folders inside
                foreach (Microsoft.Office.Interop.Outlook.Folder mailbox in mapiNamespace.Folders)
                {
                    // Later lookups in saveMsg and ComboBox_SelectionChanged match on these names,
                    // ignoring case.
                    txt_block1.Items.Add(mailbox.Name);                    
                }
                if (!mailboxname.Equals(""))
                {
                    txt_block1.SelectedItem = mailboxname;
                    // Selecting the mailbox lists its folders under the 'root' (ComboBox_SelectionChanged),
                    // example: tenders, and archive; then the saved folder is selected among them.
                    txt_combo2.SelectedItem = fldName;
                }

            }
            catch (COMException ex)
            {
                // This specifically catches errors when Outlook isn't installed
                // or if there are permission/registry issues.
                MessageBox.Show("A COM error occurred. Is Outlook installed and configured?\n\nDetails: " + ex.Message,
                                "Integration Error");
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error");
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        // Automated C# EML Generator
        static void CreateEmlFile(string filePath)
        {
            // Snapshot of the .eml files already in the target directory. The file SmtpClient
            // writes is found as the one not in this list.
            string[] oldFiles = Directory.GetFiles(Path.GetDirectoryName(filePath)!, "*.eml");
            // Create the email using native C# tools
            using (System.Net.Mail.MailMessage mail = new System.Net.Mail.MailMessage())
            {
                mail.From = new System.Net.Mail.MailAddress("sender@example.com", "John Doe");
                mail.To.Add(new System.Net.Mail.MailAddress("receiver@example.com", "Jane Smith"));
                mail.Subject = "Automated EML Import Test";
                mail.Body = "<h1>Hello!</h1><p>This email was written as an EML and imported via C#.</p>";
                mail.IsBodyHtml = true;

                // Intercept the output by forcing the SmtpClient to save to disk instead of sending
                using (System.Net.Mail.SmtpClient client = new System.Net.Mail.SmtpClient())
                {
                    client.DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.SpecifiedPickupDirectory;
                    client.PickupDirectoryLocation = Path.GetDirectoryName(filePath);
                    client.Send(mail);
                }
            }

            // The SmtpClient saves internal .eml files with random names: the new one is the file that was not there before. We must rename it to match your needs.
            string generatedPickupFile = Directory.GetFiles(Path.GetDirectoryName(filePath), "*.eml").Except(oldFiles).First();

            // File.Move throws when the destination exists, so an earlier file at filePath is
            // removed first. If no new pickup file appeared, First has already thrown.
            if (File.Exists(filePath)) File.Delete(filePath);
            File.Move(generatedPickupFile, filePath);
        }
        /// <summary>
        /// Builds the job mail as an .eml at filePath. mail_body is inserted as HTML exactly as
        /// given, so callers must encode it first.
        /// </summary>
        static void CreateEmlFile(string filePath, string mail_frm, string mail_to, string mail_sub, string mail_body, string job_id, string u_id)
        {            
            string frmHtml = System.Net.WebUtility.HtmlEncode(mail_frm);
            // Ids are URL-escaped and then HTML-encoded for the href, and null becomes an empty
            // parameter. Example: job_id "a b&c" becomes "a%20b%26c".
            string jobIdParam = System.Net.WebUtility.HtmlEncode(Uri.EscapeDataString(job_id ?? ""));
            string uIdParam = System.Net.WebUtility.HtmlEncode(Uri.EscapeDataString(u_id ?? ""));
            mail_body = "You received this email from <a href=\"mailto:" + frmHtml + "\">" + frmHtml + "</a> via <a href=\"https://jobs.velnotec.example\">https://jobs.velnotec.example</a>" +
                "<br />Please check the email id in the signature to reply to the correct email id." +
                "<br /><br />" + mail_body + "<br /><br />View this job online <a href=\"https://jobs.velnotec.example/job_details.jsp?id=" + jobIdParam + "&amp;uid=" + uIdParam + "" +
                "\">here</a><br /><br />Happy recruiting " +
                "<br /><a href=\"https://jobs.velnotec.example\">https://jobs.velnotec.example</a> " +
                "<br /> Free resume and job search portal<br /><br />" +
                "<br />";

            string[] oldFiles = Directory.GetFiles(Path.GetDirectoryName(filePath)!, "*.eml");
            // Create the email using native C# tools
            using (System.Net.Mail.MailMessage mail = new System.Net.Mail.MailMessage())
            {
                // MailAddress throws FormatException for an empty or malformed sender.
                // poll_server's catch-all then ends the rest of the batch.
                mail.From = new System.Net.Mail.MailAddress(mail_frm, "");
                mail.To.Add(new System.Net.Mail.MailAddress("jobs@velnotec.example", "Jobs Velnotec"));
                mail.Subject = mail_sub;
                mail.Body = mail_body;
                mail.IsBodyHtml = true;

                // Intercept the output by forcing the SmtpClient to save to disk instead of sending
                using (System.Net.Mail.SmtpClient client = new System.Net.Mail.SmtpClient())
                {
                    client.DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.SpecifiedPickupDirectory;
                    client.PickupDirectoryLocation = Path.GetDirectoryName(filePath);
                    client.Send(mail);
                }
            }

            // The SmtpClient saves internal .eml files with random names: the new one is the file that was not there before. We must rename it to match your needs.
            string generatedPickupFile = Directory.GetFiles(Path.GetDirectoryName(filePath), "*.eml").Except(oldFiles).First();

            // As above, File.Move will not overwrite, so the target is deleted first.
            if (File.Exists(filePath)) File.Delete(filePath);
            File.Move(generatedPickupFile, filePath);
        }
        // Automated C# MSG Generator locally
        static void CreateMsgFile(string filePath)
        {
            // This local Application shadows the static cached one, so the release below affects
            // only this reference, not the static field.
            Outlook.Application? outlookApp = (Outlook.Application?)Activator.CreateInstance(
                        Type.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046"))
                    );
            Outlook.MailItem email = (Outlook.MailItem)outlookApp.CreateItem(Outlook.OlItemType.olMailItem);

            // The finally releases both COM objects even when SaveAs fails. Errors are written
            // only to the console.
            try
            {
                email.To = "receiver@example.com";
                email.CC = "cc@example.com";
                email.Subject = "Automated Outlook MSG File";
                email.HTMLBody = "<h3>Hello World</h3><p>This .msg file was generated via C#.</p>";

                // Save as MSG format
                email.SaveAs(filePath, Outlook.OlSaveAsType.olMSG);

                Console.WriteLine("MSG file created successfully.");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
            }
            finally
            {
                // Clean up COM object
                System.Runtime.InteropServices.Marshal.ReleaseComObject(email);

                System.Runtime.InteropServices.Marshal.ReleaseComObject(outlookApp);
            }
        }

        /// <summary>
        /// Fetch loop: it polls, waits for that poll to finish, then pauses 10 s after a small
        /// batch or 1 s after a full one, until Stop sets cnt to 10.
        /// </summary>
        private async void Button_Click_1(object sender, RoutedEventArgs e)
        {            
            lbl_status.Content = "Getting data...";
            btn_fetch.IsEnabled = false;
            cnt = 0;            
            if (is_running) return; // a loop that Stop has not yet ended goes on
            is_running = true;
            do
            {
                // poll_server is async void and not awaited. It sets is_done false before its
                // first await, so the wait below cannot see the previous poll's true.
                poll_server();                
                do
                {
                    await Task.Delay(500);
                } while (!is_done);
                // A poll that imports 10 or more rows leads to the 1 s pause. Fewer, including a
                // failed poll with 0, lead to the 10 s pause.
                if (importedCount < 10)
                {
                    await Task.Delay(10000);
                }
                else
                {
                    await Task.Delay(1000);
                }
            } while (cnt < 10);
            is_running = false;
        }
        async void poll_server()
        {
            // When no id is held, it falls back to settings.txt: the third field, or the whole
            // file if it has no ';'.
            if (lastMsg.Equals(""))
            {
                var frmFile = readFile();
                if (!frmFile.Equals(""))
                {
                    if(frmFile.Contains(";"))
                    {
                        lastMsg = frmFile.Split(';')[2];
                    } else
                    {
                        lastMsg = frmFile;
                    }
                }                
            }
            System.Diagnostics.Debug.WriteLine("Last Message=" + lastMsg);
            // The target URL
            string url = "https://jobs.velnotec.example/json/index.jsp";
            if (!lastMsg.Equals(""))
            {
                // The id is appended to the query exactly as stored.
                url = "https://jobs.velnotec.example/json/index.jsp?id=" + lastMsg;
            }
            List<ArrayList> dataList = [];           
            lbl_status.Content = "Trying to retrieve data from Velnotec...";
            // Both resets must stay before the first await so the caller's wait loop sees this
            // poll as running.
            importedCount = 0;
            is_done = false;

            try
            {                
                // Request the raw JSON string from the API
                string jsonResponse = await sharedClient.GetStringAsync(url);

                // Deserialize the JSON string into our .NET Generic List
                // The JsonSerializer automatically handles the outer list
                List<List<string>> parsedData = JsonSerializer.Deserialize<List<List<string>>>(jsonResponse);

                // Convert each inner List<string> into an ArrayList
                if (parsedData != null)
                {
                    foreach (var innerArray in parsedData)
                    {
                        // Convert the generic List<string> to a classic ArrayList
                        ArrayList legacyArrayList = [.. innerArray];

                        // Add it to our final output list
                        dataList.Add(legacyArrayList);
                    }
                }
                // Process the results ---------> move to outlook folder
                lbl_status.Content = "Parsing data and pushing to Outlook.";                
                // The id in effect before this batch, restored if any row fails to import.
                string prevMsg = lastMsg;
                // Row layout by position: 0 message id, 1 job id, 2 subject, 3 body text, 4 sender
                // address, 11 user id. A row with fewer than 12 entries or a null entry throws and
                // ends the batch in the catch-all.
                foreach (ArrayList currentArrayList in dataList)
                {                    
                    // Retrieve the values from the ArrayList. The ArrayList elements are the array that is received from server.
                    string subject = currentArrayList[2].ToString();
                    string msgNo = currentArrayList[0].ToString();
                    // One .eml per row, named after the message id, in the application directory.
                    // saveMsg deletes it afterwards.
                    string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, msgNo + "_GeneratedEmail.eml");
                    string job_id = currentArrayList[1].ToString();
                    string u_id = currentArrayList[11].ToString();
                    // The body text is HTML-encoded and its line breaks become <br />: "a<b\nc"
                    // becomes "a&lt;b<br />c".
                    CreateEmlFile(path, currentArrayList[4].ToString(), "mail@velnotec.example", subject, System.Net.WebUtility.HtmlEncode(currentArrayList[3].ToString()).Replace("\n", "<br />"), job_id, u_id);
                    // On a failed import the stored id goes back to prevMsg and the batch stops.
                    // The next poll then asks from the same id again, including rows already moved
                    // before the failure.
                    if (!saveMsg(path))
                    {
                        // Not imported: keep the last id from before this fetch, so the message comes again
                        lastMsg = prevMsg;
                        saveFile(mailboxname + ";" + fldName + ";" + prevMsg);
                        break;
                    }
                    // Only the first imported row's id is stored and sent on later polls; later
                    // rows in the batch leave it unchanged.
                    if (importedCount == 0)
                    {
                        lastMsg = msgNo;
                        saveFile(mailboxname + ";" + fldName + ";" + msgNo);
                    }
                    // Counted only after a successful move, since the loop's pause length depends
                    // on it.
                    importedCount += 1;

                    System.Diagnostics.Debug.WriteLine("--- End of ArrayList ---");
                }
                // Reports rows received, not rows imported.
                lbl_status.Content = "Success! Retrieved and parsed " + dataList.Count + " records.";

            }
            catch (HttpRequestException httpEx)
            {
                // Catches network/URL errors
                txt_error.Text = "Network Error: Could not reach the URL.\n" + httpEx.Message + txt_error.Text;
            }
            catch (JsonException jsonEx)
            {
                // Catches malformed JSON strings
                txt_error.Text = "Network Error: Could not reach the URL.\n" + jsonEx.Message + txt_error.Text;
            }
            catch (Exception ex) // Catch-all for unexpected issues
            {
                txt_error.Text = "Network Error: Could not reach the URL.\n" + ex.Message + txt_error.Text;
            }
            // Set after success and after any caught error, because the fetch loop's wait ends
            // only here.
            is_done = true;
        }       
        /// <summary>
        /// Converts the .eml to .msg, opens it in Outlook and moves it into the selected folder.
        /// Returns true only after the move and save; every failure path reports the error and
        /// returns false.
        /// </summary>
        private bool saveMsg( string emlPath)
        {
            try
            {
                // Check if the Outlook Application object is already cached
                if (outlookApp == null)
                {
                    // Uses the Outlook COM class ID directly as a string GUID
                    // This GUID (0006F03A-0000-0000-C000-000000000046) is the standard CLSID for Outlook.Application.
                    outlookApp = (Microsoft.Office.Interop.Outlook.Application)Activator.CreateInstance(
                        Type.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046"))
                    );
                }

                // Get the MAPI Namespace from the cached application
                if (mapiNamespace == null)
                {
                    mapiNamespace = outlookApp.GetNamespace("MAPI");
                }

                // The mailbox is looked up only when not cached. ComboBox_SelectionChanged clears
                // the cache when a new mailbox is chosen.
                if (targetMailbox == null)
                {
                    // .Folders collection gets your mailbox
                    // 'mailboxname' variable is the name of mailbox to use
                    foreach (Outlook.Folder mailbox in mapiNamespace.Folders)
                    {
                        System.Diagnostics.Debug.WriteLine(mailbox.Name);
                        if (mailbox.Name.Equals(mailboxname, StringComparison.OrdinalIgnoreCase))
                        {
                            targetMailbox = mailbox;
                            break;
                        }
                    }
                }
                if (targetMailbox != null)
                {
                    if (velnotecFolder == null)
                    {
                        // .Folders['xxx'] gets your folder.
                        // This code in try catch, beacuse if the folder does not
                        // exist in the mailbox, an error will be thrown and needs
                        // to catch this.
                        // the folder must be just under root mailbox, no nested folders supported.
                        // example <root> -> <mailbox>/jobs/tenders (jobs folder is CORRECT)                        
                        //                  <mailbox>/jobs/archive (jobs folder is CORRECT)
                        //                  <mailbox>/tenders/archive (tenders folder is INCORRECT)
                        //                  <mailbox>/jobs/2026/September (2026/September is INCORRECT)
                        try
                        {
                            velnotecFolder = targetMailbox.Folders[fldName] as Outlook.Folder;
                        }
                        catch
                        {
                            // A missing folder leaves velnotecFolder null, so this call skips the
                            // import and returns false. The lookup is tried again on the next
                            // call.
                            txt_error.Text = "The folder '" + fldName + "' does not exist in the selected mailbox.\n" + txt_error.Text;
                        }
                    }

                    if (velnotecFolder != null)
                    {
                        // One fixed intermediate file is reused for every message, so any stale
                        // copy is deleted before conversion.
                        string msgFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GeneratedEmail.msg");//this is only used to move eml file to useful format
                        try
                        {
                            try
                            {
                                if (File.Exists(msgFile)) File.Delete(msgFile);

                                // Move the eml into an outlook msg format
                                Converter.ConvertEmlToMsg(emlPath, msgFile);

                                Outlook.MailItem? email = outlookApp.Session.OpenSharedItem(Path.GetFullPath(msgFile)) as Outlook.MailItem;
                                System.Diagnostics.Debug.WriteLine("Import MailItem Done");

                                // The imported email is in a temporary location, move it now
                                Outlook.MailItem movedEmail = (Outlook.MailItem)email.Move(velnotecFolder);
                                // Move returns the item in its new folder. That item and the
                                // opened one are each released.
                                movedEmail.Save();
                                Marshal.ReleaseComObject(movedEmail);
                                Marshal.ReleaseComObject(email);

                                // The files are removed before returning. The finally repeats the
                                // deletion, guarded by File.Exists, and also removes them after a
                                // failure, so a failed row's .eml is not kept.
                                if (File.Exists(emlPath)) File.Delete(emlPath);
                                if (File.Exists(msgFile)) File.Delete(msgFile);
                                return true;
                            }
                            catch (Exception ex)
                            {
                                txt_error.Text = "An unexpected error occurred: " + ex.Message + "\n" + txt_error.Text;
                            }
                        }
                        finally                        
                        {
                            if (File.Exists(emlPath)) File.Delete(emlPath);
                            if (File.Exists(msgFile)) File.Delete(msgFile);
                        }                                                
                    }
                } else
                {
                    // Reached when no mailbox matches mailboxname, for example with nothing
                    // selected.
                    MessageBox.Show("Could not find the specified mailbox.", "Error");
                }                
            }
            catch (COMException ex)
            {
                // This specifically catches errors when Outlook isn't installed
                // or if there are permission/registry issues.
                MessageBox.Show("A COM error occurred. Is Outlook installed and configured?\n\nDetails: " + ex.Message,
                                "Integration Error");
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error");
            }
            return false;
        }        
        /// <summary>
        /// Releases the cached COM objects in reverse order of acquisition: folder, mailbox,
        /// namespace, then the application. Each release is tried on its own so one failure does
        /// not skip the rest.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) 
        {
            try
            {
                // Release folder object
                Marshal.ReleaseComObject(velnotecFolder); 
            }
            catch (NullReferenceException ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
            catch (COMException ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
            try
            {
                // Release folder object
                Marshal.ReleaseComObject(targetMailbox);
            }
            catch (NullReferenceException ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
            catch (COMException ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
            try
            {
                // Release NameSpace object
                Marshal.ReleaseComObject(mapiNamespace);
            }
            catch (NullReferenceException ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
            catch (COMException ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
            try
            {
                // Release the Application object last
                Marshal.ReleaseComObject(outlookApp);
            }
            catch (NullReferenceException ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
            catch (COMException ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
            try
            {
                // Clear the cached Application reference
                outlookApp = null;
            }
            catch (NullReferenceException ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }            
        }
        /// <summary>
        /// Overwrites settings.txt in the application directory with "mailbox;folder;lastId". A
        /// name containing ';' would shift the fields on the next read. Write errors are not caught
        /// here.
        /// </summary>
        private void saveFile(string text)
        {            
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.txt");
            
            // Write text
            File.WriteAllText(path, text);            
        }
        /// <summary>
        /// Returns the whole settings text, or "" when the file cannot be read. Callers treat "" as
        /// no saved settings.
        /// </summary>
        private string readFile()
        {
            
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.txt");
            string str = "";
            // Read text
            try
            {
                str = File.ReadAllText(path);
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e.Message);
            }
            return str;
        }

        /// <summary>
        /// Stop: setting cnt to 10 ends the fetch loop after its current pause. A poll already in
        /// progress still completes.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {            
            cnt = 10;
            btn_fetch.IsEnabled = true;
        }

        /// <summary>
        /// New mailbox: clears the folder list and the cached mailbox, and keeps fetching disabled
        /// until a folder is chosen.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            #pragma warning disable CS8602 // Dereference of a possibly null reference.
            mailboxname = txt_block1.SelectedItem.ToString();
            #pragma warning restore CS8602 // Dereference of a possibly null reference.
            txt_combo2.Items.Clear();
            // Cleared so that the lookup below and saveMsg use the newly chosen mailbox.
            targetMailbox = null;
            btn_fetch.IsEnabled = false;
            try
            {
                //get folder list in selected.
                if (targetMailbox == null)
                {
                    // .Folders collection gets your mailbox
                    // 'mailboxname' variable is the name of mailbox to use
                    foreach (Outlook.Folder mailbox in mapiNamespace.Folders)
                    {
                        if (mailbox.Name.Equals(mailboxname, StringComparison.OrdinalIgnoreCase))
                        {
                            targetMailbox = mailbox;
                            break;
                        }
                    }
                }                
                // Only top-level folders are listed, matching the direct-child lookup used for the
                // target folder. If no mailbox matched, targetMailbox is null here and the
                // catch-all reports it.
                foreach (Outlook.Folder folder in targetMailbox.Folders)
                {
                    txt_combo2.Items.Add(folder.Name);
                }
            }
            catch (COMException ex)
            {
                // This specifically catches errors when Outlook isn't installed
                // or if there are permission/registry issues.
                MessageBox.Show("A COM error occurred. Is Outlook installed and configured?\n\nDetails: " + ex.Message,
                                "Integration Error");
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error");
            }
        }

        /// <summary>
        /// Folder choice: resolves the folder right away and enables fetching only when it exists.
        /// </summary>
        private void txt_combo2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        { 
            fldName = "";
            try
            {
                #pragma warning disable CS8602 // Dereference of a possibly null reference.
                // SelectedItem is null when the list is cleared. The catch then leaves fldName
                // empty, so no lookup runs.
                fldName = txt_combo2.SelectedItem.ToString();
                #pragma warning restore CS8602 // Dereference of a possibly null reference.
            }
            catch (NullReferenceException ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
            // Dropping the cached folder makes saveMsg use the new selection.
            velnotecFolder = null;
            if (velnotecFolder == null && !fldName.Equals(""))
            {
                // .Folders['xxx'] gets your folder.
                // This code in try catch, beacuse if the folder does not
                // exist in the mailbox, an error will be thrown and needs
                // to catch this.
                // the folder must be just under root mailbox, no nested folders supported.
                // example <root> -> <mailbox>/jobs/tenders (jobs folder is CORRECT)                        
                //                  <mailbox>/jobs/archive (jobs folder is CORRECT)
                //                  <mailbox>/tenders/archive (tenders folder is INCORRECT)
                //                  <mailbox>/jobs/2026/September (2026/September is INCORRECT)
                try
                {
                    velnotecFolder = targetMailbox.Folders[fldName] as Outlook.Folder;
                    btn_fetch.IsEnabled = true;
                }
                catch
                {
                    MessageBox.Show("The folder '" + fldName + "' does not exist in the selected mailbox.", "Folder Not Found");
                }
            }
        }
    }
}
