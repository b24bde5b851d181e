// The phone's typed input: one command a line, as a person would touch the screen.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PhoneHost
{
    /// <summary>
    /// Runs the typed commands against the screen; between commands the main thread runs a while.
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// How long the main thread runs after each command, for the app to answer it.
        /// </summary>
        public static int iSettleMs = 200;

        public const string sHelp = "show | tap TEXT|NAME | hold TEXT|NAME MS | type NAME TEXT | pick NAME INDEX|TEXT | toggle NAME | draw [NAME] X,Y X,Y ..."
            + " | drag [NAME] TEXT TEXT | tab N|TITLE | back | resume | wait MS | answer TEXT|ok|cancel | photo FILE|cancel | contact NAME;PHONE;EMAIL"
            + " | location LAT,LON[,METRES]|off | ble add NAME [ID] | ble push ID [SERVICE/]CHARACTERISTIC HEX|text:... | ble writes ID | ble drop ID"
            + " | ble remove ID | ble list | quit";

        /// <summary>
        /// Runs one command line, writing what it shows to Phone.Log. A command the screen can't take, or the
        /// app throwing while it answers, is written there too.
        /// </summary>
        public static void Run(string sLine)
        {
            string sCommand = FirstWord(sLine.Trim(), out string sRest);
            try
            {
                switch (sCommand)
                {
                    case "":
                        return;
                    case "show":
                        Phone.Log.WriteLine(Screen.Show());
                        return;
                    case "tap":
                        Screen.Tap(Unquote(sRest));
                        break;
                    case "hold":
                        int iLastSpace = sRest.LastIndexOf(' ');
                        Screen.Hold(Unquote(sRest.Substring(0, Math.Max(iLastSpace, 0)).Trim()), int.Parse(sRest.Substring(iLastSpace + 1)));
                        break;
                    case "type":
                        Screen.Type(FirstArgument(sRest, out string sText), Unquote(sText));
                        break;
                    case "pick":
                        Screen.Pick(FirstArgument(sRest, out string sItem), Unquote(sItem));
                        break;
                    case "toggle":
                        Screen.Toggle(Unquote(sRest));
                        break;
                    case "draw":
                        Screen.Draw(sRest.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                        break;
                    case "drag":
                        Screen.Drag(Arguments(sRest));
                        break;
                    case "tab":
                        Screen.Tab(Unquote(sRest));
                        break;
                    case "back":
                        Phone.Log.WriteLine(Screen.Back());
                        break;
                    case "resume":
                        Phone.Resume();
                        Phone.Log.WriteLine("resume: the app comes back from the background (OnResume sent)");
                        break;
                    case "wait":
                        Phone.Pump(int.Parse(sRest));
                        return;
                    case "answer":
                        Phone.Log.WriteLine(StandIns.Answer(Unquote(sRest)));
                        break;
                    case "photo":
                        Phone.Log.WriteLine(StandIns.Photo(Unquote(sRest)));
                        break;
                    case "contact":
                        Phone.Log.WriteLine(StandIns.Contact(Unquote(sRest)));
                        break;
                    case "location":
                        Phone.Log.WriteLine(StandIns.Location(sRest));
                        break;
                    case "ble":
                        // The line as typed, so that text pushed keeps its spaces.
                        Phone.Log.WriteLine(StandIns.Ble(sLine.Substring(sLine.IndexOf("ble") + 3)));
                        break;
                    case "quit":
                        Phone.Sleep();
                        Phone.Pump(iSettleMs);
                        Phone.bQuit = true;
                        return;
                    default:
                        Phone.Log.WriteLine("commands: " + sHelp);
                        return;
                }
                Phone.Pump(iSettleMs);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is InvalidOperationException || ex is FormatException)
            {
                Phone.Log.WriteLine(sCommand + ": " + ex.Message);
            }
            catch (Exception ex)
            {
                Phone.Log.WriteLine("the app threw: " + ex);
            }
        }

        private static string FirstWord(string sLine, out string sRest)
        {
            int iSpace = sLine.IndexOf(' ');
            sRest = iSpace < 0 ? "" : sLine.Substring(iSpace + 1).Trim();
            return iSpace < 0 ? sLine : sLine.Substring(0, iSpace);
        }

        /// <summary>
        /// The first word, or the words in quotes at the start ("Job ID").
        /// </summary>
        private static string FirstArgument(string sLine, out string sRest)
        {
            int iQuote = sLine.StartsWith("\"") ? sLine.IndexOf('"', 1) : -1;
            if (iQuote < 0)
            {
                return FirstWord(sLine, out sRest);
            }
            sRest = sLine.Substring(iQuote + 1).Trim();
            return sLine.Substring(1, iQuote - 1);
        }

        /// <summary>
        /// The words of the line, those in quotes taken as one.
        /// </summary>
        private static string[] Arguments(string sLine)
        {
            List<string> listArguments = new List<string>();
            while (sLine.Length > 0)
            {
                listArguments.Add(FirstArgument(sLine, out sLine));
            }
            return listArguments.ToArray();
        }

        private static string Unquote(string s)
        {
            return s.Length >= 2 && s.StartsWith("\"") && s.EndsWith("\"") ? s.Substring(1, s.Length - 2) : s;
        }
    }
}
