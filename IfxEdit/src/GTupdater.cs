/*
 * Runs an update check once per construction. The constructor calls StartCheck, which starts a
 * background STA thread running DoWork while IsActive is true. DoWork builds an id from the
 * machine's network adapter addresses and requests a version string from a web endpoint with that
 * id and the assembly version. It then compares the reply part by part with the running version.
 * The IsActive setter creates or deletes a file under the roaming application data folder, and
 * that file's path is the only state shared here.
 */
using System;
using System.Net;
using System.IO;
using System.Reflection;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Collections.Specialized;

namespace IfxEdit
{
    internal class GTupdater
    {
        /// <summary>
        /// Constructing an instance is enough to start the check, so no further call is needed.
        /// </summary>
        public GTupdater() {
            StartCheck();
        }

        /// <summary>
        /// Resolved once per process, when the type is first used.
        /// </summary>
        private static readonly string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + "GALRORA\\GENIUS_TOOLS_CommaToDot_update.txt";

        public bool IsActive {
            get {
                return true;
            }
            // true creates an empty file (an existing one is truncated); false deletes it.
            set {

                if (value)
                {
                    // create file if not exist
                    using (File.Create(path)) { }
                }
                else { File.Delete(path); }
            }
        }

        private void DoWork(){
            // Each accepted adapter address is appended with a trailing dot, so two adapters give
            // "ADDR1.ADDR2.".
            var id = new StringBuilder();

            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            foreach(NetworkInterface adapter in nics)
            {
                System.Net.NetworkInformation.PhysicalAddress pa = adapter.GetPhysicalAddress();
                // Adapters whose address string is empty or equals the one excluded value are
                // skipped.
                if(pa.ToString() != "00000000000000E0" && pa.ToString() != ""){
                    id.Append(pa?.ToString() + ".");
                }
            }

            bool newVersion = false;

            try
            {
                var version = typeof(GTupdater).Assembly.GetName().Version;

                using (WebClient client = new WebClient())
                {
                    var parameters = new NameValueCollection();
                    parameters.Add("id", id.ToString());
                    parameters.Add("version", version.Major.ToString() + "." + version.Minor.ToString() + "." + version.Build.ToString() + "." + version.Revision.ToString());

                    // The id and the dotted version are appended raw to the query string.
                    var response = client.DownloadData("https://updates.example/ifxEditorUpdate.php?id=" + id + "&version=" + version.Major + "." + version.Minor + "." + version.Build + "." + version.Revision);

                    var version_string = System.Text.Encoding.UTF8.GetString(response);

                    var v = version_string.Split('.');

                    // A reply with fewer than four dot-separated parts ends the check with no
                    // result.
                    if (v.Length < 4)
                        return;

                    int check;

                    if(int.TryParse(v[0], out check)){
                        if (version.Major == check)
                        {
                            if (int.TryParse(v[1], out check))
                            {
                                if (version.Minor == check)
                                {
                                    if (int.TryParse(v[2], out check))
                                    {
                                        if (version.Build == check)
                                        {
                                            if (int.TryParse(v[3], out check))
                                            {
                                                newVersion = version.Revision < check;
                                            }
                                        }
                                        else
                                            newVersion = version.Build < check;
                                    }
                                }
                                else
                                    newVersion = version.Minor < check;
                            }
                        }
                        else
                            newVersion = version.Major < check;
                    }
                }
            }
            catch {
            }
        }

        public void StartCheck() {
            if (IsActive) {
                // The work runs on a background thread, so the caller is not blocked and the
                // thread does not keep the process alive at exit.
                Thread checkForUpdate = new Thread(DoWork);
                checkForUpdate.SetApartmentState(ApartmentState.STA);
                checkForUpdate.IsBackground = true;
                checkForUpdate.Start();
            }
        }

    }
}
