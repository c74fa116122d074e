/*
 * Downloads a URL into a folder, creating the folder first. It returns the saved file's path, or
 * null after logging any failure.
 */
using System;
using System.IO;
using System.Net;
using Common.Core.Logging;

namespace Common.Updater
{
    public class DownloadSource
    {
        public string Download(string url, string folder)
        {
            try
            {
                Directory.CreateDirectory(folder);
                // The file name comes from the URL path with its extension forced to .exe, e.g.
                // .../setup.zip?x=1 is saved as setup.exe, because LocalPath leaves out the query.
                string path = Path.Combine(folder, Path.ChangeExtension(Path.GetFileName(new Uri(url).LocalPath), ".exe"));
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(url, path);
                }

                return path;
            }
            catch (Exception ex)
            {
                Logger.Log("The download of " + url + " failed: " + ex.Message);
                return null;
            }
        }
    }
}
