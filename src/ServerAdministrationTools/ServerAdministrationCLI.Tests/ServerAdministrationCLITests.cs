/*
 * Tests the command-line tool end to end by running its built exe under mono with given arguments
 * and comparing the lines it prints. Every test goes through Run, which points
 * REMOTE_REGISTRY_PATH at the test output folder. A name such as SERVER01 is then answered from
 * SERVER01.reg there, and an unknown name fails to connect. Run fails any test whose process exits
 * with a nonzero code, so the error cases are checked by their printed messages.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace ServerAdministrationCLI.Tests
{
    public class ServerAdministrationCLITests
    {
        /// <summary>
        /// Climbs four folders from the test output folder to reach the tool's Debug net48 build,
        /// so that build must exist before the tests run.
        /// </summary>
        static readonly string sExe = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../ServerAdministrationCLI/bin/Debug/net48/ServerAdministrationCLI.exe"));

        // Starts the built exe under mono, as a user would, with the sample computers beside the tests, and returns its output lines once it exits without a crash
        static string[] Run(params string[] Args)
        {
            ProcessStartInfo Start = new ProcessStartInfo("mono") { RedirectStandardOutput = true };
            // ArgumentList passes each argument as one item, so arguments with spaces or quotes
            // reach the tool unchanged.
            Start.ArgumentList.Add(sExe);
            foreach (string Arg in Args) Start.ArgumentList.Add(Arg);
            Start.Environment["REMOTE_REGISTRY_PATH"] = AppContext.BaseDirectory;

            using (Process Cli = Process.Start(Start))
            {
                // Output is read to the end before waiting, because waiting first could block once
                // the redirected pipe fills.
                string sOutput = Cli.StandardOutput.ReadToEnd();
                Cli.WaitForExit();
                Assert.Equal(0, Cli.ExitCode);
                // Trailing newlines are dropped before splitting, so empty output gives one empty
                // string, which ComputerWithNoSwitchAfterItDoesNothing expects.
                return sOutput.TrimEnd('\n').Split('\n');
            }
        }

        [Theory]
        [InlineData()]
        [InlineData("--h")]
        [InlineData("/?")]
        public void Help(params string[] Args)
        {
            Assert.Contains("Available Switches:", Run(Args));
        }

        [Fact]
        public void GetIPOfNamedComputer()
        {
            Assert.Equal(new[] { "127.0.0.1" }, Run("--C", "localhost", "--GetIP"));
        }

        [Fact]
        public void GetIPOfHostThatDoesNotResolve()
        {
            Assert.Equal("!! Unable to connect to the computer: nosuch.invalid !!", Run("--C", "nosuch.invalid", "--GetIP")[0]);
        }

        [Fact]
        public void ComputerWithNoSwitchAfterItDoesNothing()
        {
            Assert.Equal(new[] { "" }, Run("--C", "SERVER01"));
        }

        [Fact]
        public void GetIPOfLocalComputer()
        {
            string[] aLines = Run("--GetIP");

            Assert.NotEmpty(aLines);
            // Only IPv4 addresses pass, and the line itself is the failure message.
            Assert.All(aLines, sLine => Assert.True(IPAddress.TryParse(sLine, out IPAddress Address) && Address.AddressFamily == AddressFamily.InterNetwork, sLine));
        }

        [Fact]
        public void GetOSOfNamedComputer()
        {
            Assert.Equal(new[] { "Windows Server 2019 Standard" }, Run("--C", "SERVER01", "--GetOS"));
        }

        [Fact]
        public void GetSWListsBothUninstallKeysSortedAndSkipsNoDisplayName()
        {
            string[] aSoftware =
            {
                "7-Zip 19.00 (x64) 19.00",
                "Microsoft Office \"Click-to-Run\" Extensibility Component 16.0.4266.1001",
                "Java 8 Update 211 8.0.2110.12",
                "Notepad++ (32-bit x86) 7.8.1"
            };

            Assert.Equal(aSoftware, Run("--ComputerName", "SERVER01", "--GetSW"));
        }

        [Fact]
        public void GetCPUCountsProcessors()
        {
            Assert.Equal(new[] { "2" }, Run("--C", "SERVER01", "--GetCPU"));
        }

        [Fact]
        public void LocalComputerIsServedByItsName()
        {
            // Copies the sample under this machine's name, overwriting any earlier copy, so the
            // tool finds it when it looks up the local computer.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "SERVER01.reg"), Path.Combine(AppContext.BaseDirectory, Environment.MachineName + ".reg"), true);

            Assert.Equal(new[] { "Windows Server 2019 Standard" }, Run("--GetOS"));
        }

        [Theory]
        [InlineData("--GetOS")]
        [InlineData("--GetCPU")]
        public void UnknownComputerCannotConnect(string sSwitch)
        {
            Assert.Equal(new[] { "!! Unable to connect to the computer: NOSUCH !!", "Error Message: The network path was not found." }, Run("--C", "NOSUCH", sSwitch));
        }
    }
}
