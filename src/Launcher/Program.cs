/*
 * Checks the application and the launcher itself against version text downloaded from the update
 * server, and replaces the launcher when its version is not found. Main runs the application check
 * before the launcher check. Each is announced with a spinner of about five seconds. A launcher
 * update renames the running executable to Launcher_old.exe, downloads a new Launcher.exe beside
 * it, starts it and exits, and the next start deletes the old copy. On an exception, either check
 * starts the launcher's own executable again and exits.
 */
using System;
using System.Net;
using System.Reflection;
using System.IO;
using System.Diagnostics;

namespace Launcher
{
    class Program
    {
        public static void Main(string[] args)
        {
            // Relative names such as Launcher_old.exe and Launcher.exe resolve against the current
            // directory, so it is first set to the executable's folder.
            Directory.SetCurrentDirectory(System.AppDomain.CurrentDomain.BaseDirectory);
            // A previous self-update leaves this copy behind, and it can be deleted now because
            // the process that ran it has exited.
            if (File.Exists("Launcher_old.exe"))
            { File.Delete("Launcher_old.exe"); }
            Console.Title = "Darked Launcher";
            Console.Write("Checking versions...\n");
            ShowSpinner();
            Console.Clear();
            UpdateApplication();
            UpdateLauncher();
            Console.ReadLine();
        }

        public static void UpdateLauncher()
        {
            WebClient wc = new WebClient();
            try
            {
                string launcherresult = wc.DownloadString("https://updates.example/bversion");
                if (launcherresult.Contains(AssemblyName.GetAssemblyName(System.AppDomain.CurrentDomain.BaseDirectory + "Launcher.exe").Version.ToString()))
                {
                }
                else
                {
                    Console.WriteLine("Updating Darked launcher");
                    ShowSpinner();
                    // Renaming the running executable frees the Launcher.exe name for the
                    // download.
                    File.Move("Launcher.exe", "Launcher_old.exe");
                    new WebClient().DownloadFile(new Uri("https://updates.example/download"), Directory.GetCurrentDirectory() + "/Launcher.exe");
                    string launchexe = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Launcher.exe");
                    // The new launcher is started and this process exits so that only the new one
                    // keeps running.
                    Process.Start(new ProcessStartInfo(launchexe));
                    System.Environment.Exit(0);
                    Console.Clear();
                }
            }
            catch (Exception)
            {
                Console.Clear();
                Console.WriteLine("Darked ran into an error while updating.");
                var filename = System.Reflection.Assembly.GetExecutingAssembly().Location;
                // If the rename succeeded but a later step threw, Launcher.exe is missing, so the
                // old copy is moved back before restarting.
                if (!File.Exists(filename))
                { File.Move("Launcher_old.exe", filename); }
                Process.Start(filename);
                System.Environment.Exit(0);
            }
        }
        public static void UpdateApplication()
        {
            WebClient wc = new WebClient();
            try
            {
                string result = wc.DownloadString("https://updates.example/aversion");
                // The same substring comparison is made against the application in the bin
                // subfolder.
                if (result.Contains(AssemblyName.GetAssemblyName(System.AppDomain.CurrentDomain.BaseDirectory + "/bin/Darked.exe").Version.ToString()))
                {
                }
                else
                {
                    // On a mismatch this method only prints a message and shows the spinner, and
                    // changes no files.
                    Console.WriteLine("Updating Darked application");
                    ShowSpinner();
                    Console.Clear();
                }
            }
            catch (Exception)
            {
                Console.Clear();
                Console.WriteLine("Darked ran into an error while updating.");
                var filename = System.Reflection.Assembly.GetExecutingAssembly().Location;
                Process.Start(filename);
                System.Environment.Exit(0);
            }
        }
        /// <summary>
        /// Each of the 50 steps draws one character and then waits 100 ms, about five seconds in
        /// all, and counter % 4 selects /, -, \ and | in turn.
        /// </summary>
        static void ShowSpinner()
        {
            int counter = 0;
            for (int step = 0; step < 50; step++)
            {
                switch (counter % 4)
                {
                    case 0: Console.Write("/"); break;
                    case 1: Console.Write("-"); break;
                    case 2: Console.Write("\\"); break;
                    case 3: Console.Write("|"); break;
                }
                // Moving back one column makes the next character overwrite this one in place.
                Console.SetCursorPosition(Console.CursorLeft - 1, Console.CursorTop);
                counter++;
                System.Threading.Thread.Sleep(100);
            }
        }
    }
}
