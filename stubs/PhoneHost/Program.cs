// The start: plays the phone for DorviRen, showing the screen as text and taking commands on standard input.
using System;

namespace PhoneHost
{
    public static class Program
    {
        public static int Main(string[] asArgs)
        {
            Phone.Start();
            // Google's code exchange goes to a token address on this machine unless one is named.
            TokenEndpoint.StartIfUnset();
            try
            {
                Phone.CreateApp();
                Phone.Pump(Commands.iSettleMs);
                Console.WriteLine(Screen.Show());
            }
            catch (Exception ex)
            {
                Console.WriteLine("the app threw: " + ex);
            }
            Console.WriteLine("commands: " + Commands.sHelp);
            string sLine;
            while (!Phone.bQuit && (sLine = Console.ReadLine()) != null)
            {
                if (Console.IsInputRedirected)
                {
                    Console.WriteLine("> " + sLine);
                }
                Commands.Run(sLine);
            }
            return 0;
        }
    }
}
