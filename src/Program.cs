/*
 * Downloads and runs a versioned installer for one application, showing progress in an Installer
 * form. Main takes the version from the first argument, checked against a pattern, or else from a
 * text file on the server, then opens the form. Once the form is shown, the installer is
 * downloaded into the temp folder. When the asynchronous download finishes, RunInstaller starts
 * it, waits for it to exit, deletes it and quits. mainForm must be set before either download
 * method runs.
 */
using System;
using System.Net;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Diagnostics;

namespace WebInstaller
{
    static class Program
    {
        /// <summary>
        /// downloadPath and versionPath are built from this during type initialization, so later
        /// changes to w4 do not reach them.
        /// </summary>
        private static string w4 = Environment.GetEnvironmentVariable("W4") ?? "https://w4.downloads.example/public/Launcher/";
        private static string version = "";
        private static string appName = "PointKit Scan";
        /// <summary>
        /// Spaces are removed for the server folder, so "PointKit Scan" becomes "PointKitScan".
        /// </summary>
        private static string downloadPath = w4 + appName.Replace(" ", "") + @"/PointKit_Scan_Installer_";
        private static string versionPath = w4 + appName.Replace(" ", "") + @"/version.txt";
        private static string appExe = Path.Combine(Path.GetTempPath(), appName + " Installer.exe");
        private static Installer mainForm;

        private const int ATTACH_PARENT_PROCESS = -1;
        [DllImport("user32.dll")]
        private static extern bool SetProcessDPIAware();
        [DllImport("kernel32.dll")]
        private static extern bool AttachConsole(int dwProcessId);

        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                // Attaching to the parent console lets the Console.Write messages below appear in
                // the calling command line.
                AttachConsole(ATTACH_PARENT_PROCESS);

                // Accepts "2.10.3" or "2.10.3-BETA"; rejects "2.10" or "v2.10.3".
                string format = @"^\d+\.\d+\.\d+(-BETA)?$";
                if (!Regex.IsMatch(args[0], format))
                {
                    Console.Write("\nInvalid version format! Expected format: x.x.x or x.x.x-BETA");
                    Environment.Exit(-1);
                }
                version = args[0];
            }
            else
            {
                // Returns null on any failure, which string concatenation later treats as empty.
                version = GetVersionNumber(versionPath);
            }
            if (Environment.OSVersion.Version.Major >= 6)
            {
                SetProcessDPIAware();
            }

            mainForm = new Installer();
            // The download starts only after the form is first shown, so label and progress
            // updates have a visible form.
            mainForm.Shown += (sender, e) => GetFileFromServer(downloadPath + version + ".exe");
            Application.Run(mainForm);
        }

        private static string GetVersionNumber(string location)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(location);
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (StreamReader streamReader = new StreamReader(response.GetResponseStream()))
                    return streamReader.ReadToEnd().Trim();
            }
            catch { }
            return null;
        }

        private static void GetFileFromServer(string location)
        {
            try
            {
                // GetResponse throws when the file is missing, so a missing version is caught here
                // before the asynchronous download starts.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(location);
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (WebClient web = new WebClient())
                {
                    mainForm.ChangeLabelText("Downloading");
                    web.DownloadProgressChanged += new DownloadProgressChangedEventHandler(mainForm.backgroundWorker1_ProgressChanged);
                    web.DownloadFileCompleted += new AsyncCompletedEventHandler(RunInstaller);
                    // Returns at once; progress and completion arrive later through the two
                    // handlers.
                    web.DownloadFileAsync(new Uri(location), appExe);
                }
            }
            catch(Exception e)
            {
                // A missing version is recognised only by "404" in the exception text.
                if (e.Message.Contains("404"))
                {
                    Console.Write("\nVersion not found!");
                    Environment.Exit(-1);
                }
                else
                {
                    mainForm.ChangeLabelText("No access to server");
                    if (MessageBox.Show("Please check your internet connection", "Failed to connect to server", MessageBoxButtons.OK) == DialogResult.OK)
                        mainForm.Close();
                }
            }
        }

        private static void RunInstaller(object sender, AsyncCompletedEventArgs e)
        {
            // After an error the code still falls through to the cleanup and Application.Exit
            // below.
            if (e.Error != null)
                MessageBox.Show("Please check your internet connection", "Failed to connect to server", MessageBoxButtons.OK);
            else
            {
                mainForm.Close();
                Process installer = Process.Start(appExe);
                // Waiting keeps the temp file in use until the installer ends, so it can be
                // deleted afterwards.
                installer.WaitForExit();
            }
            if (File.Exists(appExe))
                File.Delete(appExe);
            Application.Exit();
        }
    }
}
