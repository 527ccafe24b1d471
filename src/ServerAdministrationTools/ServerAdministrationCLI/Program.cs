/*
 * Reads details about a local or remote Windows computer and prints them to the console, one
 * switch at a time. Main walks the command-line switches in order and sends each one to a helper
 * together with a computer name. The helpers that read the OS name, installed software and CPU
 * count open HKEY_LOCAL_MACHINE on that computer through the remote registry. The IPv4 helper uses
 * a DNS lookup instead. Each helper catches its own exceptions and prints them, so one failing
 * switch does not stop the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Net;

namespace ServerAdministrationCLI
{
    static class ServerAdministrationCLI
    {
        [STAThread]
        public static void Main()
        {
            string[] Args;

            // Element 0 is the program path, so the user's switches start at index 1.
            Args = Environment.GetCommandLineArgs();

            // A count below 2 means no switches were given, so the help text is printed and the
            // process exits.
            if (Args.Count() < 2) 
            {
                Console.WriteLine();
                Console.WriteLine("Get Info from Computer");
                Console.WriteLine();
                Console.WriteLine("Available Switches:");
                Console.WriteLine("--ComputerName <computername> or --C <computername>");
                Console.WriteLine(" If no computer specified, it will get information from local computer");
                Console.WriteLine(" Computer must be first (because I haven't programmed it to come after other switches)");
                Console.WriteLine();
                Console.WriteLine("--GetIP   : Get IPv4 Address");
                Console.WriteLine("--GetOS   : Get OS Name");
                Console.WriteLine("--GetSW   : Get list of software installed");
                Console.WriteLine("--GetCPU  : Get CPU count");
                Console.WriteLine("--h or /? : Get command line switch help");

                Environment.Exit(0);
            }

            // A switch that prints help exits at once, so any later switches are never processed.
            for (int i = 1; i <= Args.Length - 1; i++)
            {
                // Help
                if (Args[i] == "--h" | Args[i] == "/?")
                {
                    Console.WriteLine();
                    Console.WriteLine("Get Info from Computer");
                    Console.WriteLine();
                    Console.WriteLine("Available Switches:");
                    Console.WriteLine("--ComputerName <computername> or --C <computername>");
                    Console.WriteLine(" If no computer specified, it will get information from local computer");
                    Console.WriteLine(" Computer must be first (because I haven't programmed it to come after other switches)");
                    Console.WriteLine();
                    Console.WriteLine("--GetIP   : Get IPv4 Address");
                    Console.WriteLine("--GetOS   : Get OS Name");
                    Console.WriteLine("--GetSW   : Get list of software installed");
                    Console.WriteLine("--GetCPU  : Get CPU count");
                    Console.WriteLine("--h or /? : Get command line switch help");

                    Environment.Exit(0);
                }

                // Computer Name Specified
                if (Args[i] == "--ComputerName" | Args[i] == "--C")
                {
                    // A named computer needs the name and one Get switch after it. For "app --C
                    // SRV1 --GetOS", i is 1 and 3 is less than the length of 4, so
                    // GetComputerOS("SRV1") runs. With only "--C SRV1", 3 is not less than 3, so
                    // the loop ends and nothing runs.
                    if (i + 2 >= Args.Length) break;
                    if (Args[i + 2] == "--GetIP") GetComputerIPv4Address(Args[i + 1]);
                    if (Args[i + 2] == "--GetOS") GetComputerOS(Args[i + 1]);
                    if (Args[i + 2] == "--GetSW") GetComputerSoftwareInstalled(Args[i + 1]);
                    if (Args[i + 2] == "--GetCPU") GetComputerCPU(Args[i + 1]);

                    // Skips the name and the Get switch so they are not read again as switches.
                    // This skip happens even when the third token matched no Get switch.
                    i += 2;
                }

                // Computer Name (No Computer Specified)
                else if (Args[i] == "--GetIP" | Args[i] == "--GetOS" | Args[i] == "--GetSW" | Args[i] == "--GetCPU") // Note: If there is a better etiquete for AND/OR maths just change it..
                {
                    // Without a name, the local machine name is passed, so the registry helpers
                    // still go through OpenRemoteBaseKey against this computer.
                    if (Args[i] == "--GetIP") GetComputerIPv4Address(Environment.MachineName);
                    if (Args[i] == "--GetOS") GetComputerOS(Environment.MachineName);
                    if (Args[i] == "--GetSW") GetComputerSoftwareInstalled(Environment.MachineName);
                    if (Args[i] == "--GetCPU") GetComputerCPU(Environment.MachineName);
                }


                else
                {
                    // Unknown tokens are reported and the loop goes on, so switches after them
                    // still run.
                    Console.WriteLine("??");
                }

            }


        }


        private static void GetComputerOS(string ComputerName)
        {
            string sRegistry = "Software\\Microsoft\\Windows NT\\CurrentVersion\\";

            try
            {

                // The 64-bit registry view is asked for, so the read is not redirected for a
                // 32-bit process. A connection or access failure goes to the outer catch.
                using (RegistryKey rkBase = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, ComputerName, RegistryView.Registry64))
                using (RegistryKey rk = rkBase.OpenSubKey(sRegistry))
                {
                    // Exceptions from reading the value, including a missing subkey that leaves rk
                    // null, are reported here and not as a connection failure.
                    try
                    {
                        Console.WriteLine(Convert.ToString(rk.GetValue("ProductName")));
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error Message: " + ex.Message);
                    }

                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("!! Unable to connect to the computer: " + ComputerName + " !!");
                Console.WriteLine("Error Message: " + ex.Message);
                // Can't connect ...
                
            }

        }

        private static void GetComputerSoftwareInstalled(string ComputerName)
        {
            // The second path is where 32-bit programs register on 64-bit Windows. It is named
            // explicitly because both reads use the 64-bit view.
            string[] aUninstall = { @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall" };
            foreach (string sUninstall in aUninstall)
            { 
                // Each path has its own try, so a failure on the first path still lets the second
                // one run. A computer that cannot be reached reports the error twice.
                try
                {
                    using (RegistryKey rkBase = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, ComputerName, RegistryView.Registry64))
                    using (RegistryKey rkUninstall = rkBase.OpenSubKey(sUninstall))
                    {
                        List<string> Software = new List<string> { };

                        // Each subkey is one uninstall entry. Its DisplayName and DisplayVersion
                        // give the text that is printed.
                        foreach (string sSubKeyName in rkUninstall.GetSubKeyNames())
                        {
                            using (RegistryKey rkSubKey = rkUninstall.OpenSubKey(sSubKeyName))
                            {
                                // Convert.ToString turns a missing value into an empty string, so
                                // entries without a DisplayName are skipped.
                                if (Convert.ToString(rkSubKey.GetValue("DisplayName")) != "")
                                {
                                    try
                                    {
                                        Software.Add(Convert.ToString(rkSubKey.GetValue("DisplayName")) + " " + Convert.ToString(rkSubKey.GetValue("DisplayVersion")));
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine("Error Message: " + ex.Message);
                                    }
                                }
                            }
                        }

                        // Each path is sorted and printed on its own, so the output is two
                        // separately ordered blocks rather than one merged list.
                        Software.Sort();

                        foreach (string ListItem in Software)
                        {
                            Console.WriteLine(ListItem);
                        }

                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("!! Unable to connect to the computer: " + ComputerName + " !!");
                    Console.WriteLine("Error Message: " + ex.Message);
                    // Can't connect ...

                }
            }
         }

        private static void GetComputerIPv4Address(string ComputerName)
        {
            // '::1' is an IPv6 address

            try
            {
                // GetHostEntry resolves the name through DNS and does not read the registry. A
                // host may return several addresses, and each IPv4 one is printed on its own line.
                foreach (IPAddress Address in Dns.GetHostEntry(ComputerName).AddressList)
                {
                    // Only InterNetwork (IPv4) addresses pass. A host that resolves only to IPv6
                    // prints nothing and gives no error.
                    if (Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) Console.WriteLine(Address.ToString());
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("!! Unable to connect to the computer: " + ComputerName + " !!");
                Console.WriteLine("Error Message: " + ex.Message);
            }
        }

        private static void GetComputerCPU (string ComputerName)
        {
            string sRegistry = @"HARDWARE\DESCRIPTION\System\CentralProcessor";

            try
            {
                using (RegistryKey rkBase = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, ComputerName, RegistryView.Registry64))
                using (RegistryKey rk = rkBase.OpenSubKey(sRegistry))
                {
                    // The count comes from the number of subkeys under CentralProcessor, one per
                    // processor entry. For example, subkeys 0 through 7 print 8.
                    Array aCPUs = rk.GetSubKeyNames();

                    Console.WriteLine(aCPUs.Length.ToString());
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("!! Unable to connect to the computer: " + ComputerName + " !!");
                Console.WriteLine("Error Message: " + ex.Message);
            }
        }

    }
}
