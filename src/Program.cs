/*
 * Starts the tool as a single instance and checks the installed host's data version to decide what
 * to run. Main first claims a named mutex and, if another copy holds it, brings that copy's window
 * forward and exits. Otherwise it reads the install path from the registry and makes it the
 * current directory, so the native DLL can be found. It then reads the data version through that
 * DLL. Major version 14 runs the form in this process, lower versions get an error, and 15 or
 * higher start a separate executable from the install path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace FSEAT
{
    static class Program
    {
        /// <summary>
        /// The DLL is located by name at first call, which is why Main sets the current directory
        /// before GetDentrixVersion.
        /// </summary>
        const string k_Dtx32DLLName = "Dtx32.DLL";

        #region for R12 installed version settings
        [DllImport(k_Dtx32DLLName, EntryPoint = "DTX_GetPrivateInfString", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern uint DTX_GetPrivateInfString(string Section, string KeyName, string lpDefault, StringBuilder lpReturnedString, uint nSize);
        #endregion

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImportAttribute("user32.dll", EntryPoint = "SetFocus", CharSet = CharSet.Auto)]
        public static extern IntPtr SetFocus(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr SetActiveWindow(IntPtr hWnd);

        [STAThread]
        static void Main()
        {
            // The named mutex is visible to other processes. WaitOne taking it within 500 ms means
            // no other copy is running.
            Mutex SingleInstanceMutex = new Mutex(false, "_FSEATMutex");
            if (!SingleInstanceMutex.WaitOne(500, false)) // if process is already running
            {
                IntPtr hWnd = GetCurrentInstanceWindowHandle();
                SetForegroundWindow(hWnd);
                SetFocus(hWnd);
                SetActiveWindow(hWnd);
                return;
            }

            //get our executable path.
            string exePath = GetExePath();

            int minVersion = 14; // Need D2010 R1.4 for this tool to work

            int iVersion = 0; // default D2010 version.

            // Any failure in these two calls, such as a missing registry path or a version string
            // the parser rejects, leaves iVersion at 0, so only the message below appears.
            try
            {
                System.IO.Directory.SetCurrentDirectory(exePath); // we have to change setting to find .dlls
                iVersion = GetDentrixVersion();
            }
            catch
            {
                MessageBox.Show("A compatible version of Dentrix is not installed on this computer.",
                  "Fee Schedule Export and Analysis Tool", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }


            if (iVersion > 0)     // That means We've read good Dentrix version now.
            {
                // With minVersion at 14, this branch admits only major version 14.
                if (iVersion >= minVersion && iVersion < 15)
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new FseatForm(iVersion));
                }
                else if (iVersion < minVersion)
                {
                    MessageBox.Show("A compatible version of Dentrix is not installed on this computer.",
                        "Fee Schedule Export and Analysis Tool", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else if (iVersion >= 15) // R1.5+ , let's use R2.0 API.
                {
                    // The path is joined without a separator, so the registry value must already
                    // end with one.
                    string exeName = exePath + "_FSEATX.exe"; // R2.0 version executable name.
                                                              // check if file really exists
                    if (File.Exists(exeName))
                    {
                        Process.Start(exeName, "DtxTools");
                    }
                    else
                    {
                        MessageBox.Show("Unable to locate " + exeName,
                                    "Northwind Software");
                    }
                }
            }
            // Without this, the mutex could be collected during Application.Run, closing its
            // handle and letting a second copy start.
            GC.KeepAlive(SingleInstanceMutex); // ** hold the single-instance mutex until the program ends **
        }

        // R12 Installation style reading Dentrix Version from ini files.
        private static int GetDentrixVersion()
        {
            // With a value of "14.2", dotPos is 2 and the result is 14. The default "0" has no
            // dot, so IndexOf gives -1 and Substring throws, which Main catches.
            string iniVersion = GetInfString("General", "Data_Version", "0");
            int dotPos = iniVersion.IndexOf('.');
            string sMajorVersion = iniVersion.Substring(0, dotPos);
            int iVersion = Int32.Parse(sMajorVersion);
            return iVersion;
        }

        #region Dentrix R12 API

        public static string GetInfString(string pSection, string pKey, string pDefault)
        {
            // The buffer capacity and the size passed to the DLL are both 255, so the native call
            // is told the real buffer length.
            StringBuilder sbTemp = new StringBuilder(255);

            DTX_GetPrivateInfString(pSection, pKey, pDefault, sbTemp, 255u);
            return sbTemp.ToString();

        }
        #endregion

        #region Registry R2.0
        static private string GetExePath()
        {
            string RegKeyVal = "HKEY_CURRENT_USER\\Software\\Dentrix Dental Systems, Inc.\\Dentrix\\General";
            string RegTag = "ExePath";
            // Registry.GetValue returns null if the key is missing and "" if only the value is
            // missing. Either one makes SetCurrentDirectory throw inside Main's try.
            return (string)Registry.GetValue(RegKeyVal, RegTag, "");
        }
        #endregion

        static private IntPtr GetCurrentInstanceWindowHandle()
        {
            IntPtr hWnd = IntPtr.Zero;
            Process process = Process.GetCurrentProcess();
            Process[] processes = Process.GetProcessesByName(process.ProcessName);

            foreach (Process p in processes)
            {
                // A matching process name alone is not enough. The full executable path must also
                // match, so copies installed elsewhere are skipped.
                if ((p.Id != process.Id) &&
                    (p.MainModule.FileName == process.MainModule.FileName))
                {
                    // A process without a main window yet is passed over, and IntPtr.Zero comes
                    // back if none qualifies.
                    if (p.MainWindowHandle != IntPtr.Zero)
                    {
                        hWnd = p.MainWindowHandle;
                        break;
                    }
                }
            }

            return hWnd;

        }
    }
}
