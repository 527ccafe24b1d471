using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace ServerAdministrationCLI.Tests
{
    public class ServerAdministrationCLITests
    {
        static readonly string sExe = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../ServerAdministrationCLI/bin/Debug/net48/ServerAdministrationCLI.exe"));

        // Starts the built exe under mono, as a user would, and returns its output lines
        static string[] Run(params string[] Args)
        {
            ProcessStartInfo Start = new ProcessStartInfo("mono") { RedirectStandardOutput = true };
            Start.ArgumentList.Add(sExe);
            foreach (string Arg in Args) Start.ArgumentList.Add(Arg);

            using (Process Cli = Process.Start(Start))
            {
                string sOutput = Cli.StandardOutput.ReadToEnd();
                Cli.WaitForExit();
                return sOutput.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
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
        public void GetIPOfLocalComputer()
        {
            string[] aLines = Run("--GetIP");

            Assert.NotEmpty(aLines);
            Assert.All(aLines, sLine => Assert.True(IPAddress.TryParse(sLine, out IPAddress Address) && Address.AddressFamily == AddressFamily.InterNetwork, sLine));
        }
    }
}
