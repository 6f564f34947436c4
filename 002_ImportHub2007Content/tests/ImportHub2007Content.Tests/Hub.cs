using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ImportHub2007Content.Tests
{
    // Runs ImportHub2007Content as its users do, from a copy of the example, against a copy of the shipped site.
    public class Hub
    {
        public const string TargetUrl = "http://localhost/sites/productivityHub";

        public Hub()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ImportHub_" + Guid.NewGuid().ToString("N"));
            Farm = Path.Combine(folder, "farm");
            WorkingFolder = Path.Combine(folder, "example");
            Copy(Path.Combine(AppContext.BaseDirectory, "farm"), Farm);
            Copy(Path.Combine(AppContext.BaseDirectory, "example"), WorkingFolder);
            // Matches how SiteFolder maps TargetUrl, with the host first and then the path, under
            // the farm folder.
            Site = Path.Combine(Farm, "localhost", "sites", "productivityHub");
        }

        public string Farm { get; private set; }

        public string WorkingFolder { get; private set; }

        public string Site { get; private set; }

        // Runs the program in a terminal (Console.ReadKey needs one), typing keys at its prompts; returns its new log.
        public string Run(string keys, string arguments)
        {
            // These are the logs that exist before the run, so the new one can be picked out
            // afterwards.
            string[] logs = Directory.GetFiles(WorkingFolder, "ImportHub_*.log");
            string program = Path.Combine(AppContext.BaseDirectory, "ImportHub2007Content.dll");
            // script runs the command in a pseudo-terminal. The program path is single-quoted for
            // its shell, and /dev/null receives the typescript.
            ProcessStartInfo start = new ProcessStartInfo("script", new[] { "-qec", "dotnet '" + program + "' " + arguments, "/dev/null" });
            start.WorkingDirectory = WorkingFolder;
            start.Environment["SHAREPOINT_ROOT"] = Farm;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            using (Process process = Process.Start(start))
            {
                process.StandardInput.Write(keys);
                // Closing the input after the keys ends the answers. The output is drained before
                // waiting, so a full pipe cannot stall the child process.
                process.StandardInput.Close();
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            }
            // Single throws unless the run wrote exactly one new log.
            return File.ReadAllText(Directory.GetFiles(WorkingFolder, "ImportHub_*.log").Except(logs).Single());
        }

        public List<XElement> Items(string list)
        {
            return XDocument.Load(Path.Combine(Site, "Lists", list + ".xml")).Root.Elements("Item").ToList();
        }

        public int UserId(string login)
        {
            // The Login match is exact and case-sensitive. Single throws if the login is absent or
            // listed twice.
            return (int)XDocument.Load(Path.Combine(Site, "Users.xml")).Root.Elements("User").Single(u => (string)u.Attribute("Login") == login).Attribute("ID");
        }

        private static void Copy(string from, string to)
        {
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }
    }
}
