/*
 * Checks the command line: a missing or empty target prints the usage text and writes no log, and
 * Arguments parses named values.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ImportHub2007Content.Tests
{
    public class ProgramTests
    {
        [Theory]
        [InlineData("")]
        [InlineData("-target \"\"")]
        public void WithoutTargetPrintsUsageAndImportsNothing(string arguments)
        {
            Hub hub = new Hub();
            // Runs dotnet directly instead of through Hub.Run, because Run expects exactly one new
            // log and this test needs none.
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "ImportHub2007Content.dll") + "\" " + arguments);
            start.WorkingDirectory = hub.WorkingFolder;
            start.RedirectStandardOutput = true;
            string output;
            using (Process process = Process.Start(start))
            {
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            }

            Assert.Contains("Error: A required parameter is missing", output);
            Assert.Contains("\t-target [hub2010Url]", output);
            Assert.Empty(Directory.GetFiles(hub.WorkingFolder, "ImportHub_*.log"));
        }

        [Fact]
        public void ArgumentsFollowTheirRules()
        {
            // A repeated name keeps its first value. A value may follow its name as the next
            // argument or after an =, and surrounding single or double quotes are dropped. Names
            // are looked up without their dashes.
            Arguments arguments = new Arguments(new[] { "stray", "-target", "http://hub", "--mode='quick'", "-title", "\"Hub 2010\"", "-target", "http://other", "--mode=slow" });

            Assert.Equal("http://hub", arguments["target"]);
            Assert.Equal("quick", arguments["mode"]);
            Assert.Equal("Hub 2010", arguments["title"]);
        }
    }
}
