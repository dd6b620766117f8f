using System.Diagnostics;

namespace GTUI
{
    /// <summary>
    /// Opens the help.
    /// </summary>
    public static class GTHelp
    {
        public static void StartHelp()
        {
            // Opens the help page through the shell with the system default handler.
            Process.Start(@"https://support.example/de/services/material-browser/hilfe.html");
        }
    }
}
