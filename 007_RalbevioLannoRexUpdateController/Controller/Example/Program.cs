using System;
using System.IO;
using System.Threading;
using Ralbevio.LannoRex.Update.Controller;

namespace Ralbevio.LannoRex.Update.Controller.Example
{
    /// <summary>
    /// A host program with an UpdateController: tells the last update's result, checks the update
    /// location for a newer version, downloads it and applies it to the program's folder.
    /// Arguments: &lt;update location&gt; &lt;application id&gt; &lt;public key file&gt; &lt;installed version&gt;
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            UpdateController controller = new UpdateController();
            controller.UpdateLocation = args[0];
            controller.ApplicationId = new Guid(args[1]);
            controller.PublicKeyToken = File.ReadAllText(args[2]);
            controller.Version = new Version(args[3]);
            controller.EnableAutoChaining = true;

            LastUpdate last = controller.ReadLastUpdateInformation();
            if (last != null)
            {
                Console.WriteLine("Last update: {0} {1}", last.UpdateVersion, last.Result);
            }

            ManualResetEvent done = new ManualResetEvent(false);
            controller.CheckForUpdateCompleted += delegate (object sender, CheckForUpdateCompletedEventArgs e)
            {
                if (e.Error != null || !e.Result)
                {
                    Console.WriteLine(e.Error != null ? "Check failed: " + e.Error.Message : "No update.");
                    done.Set();
                    return;
                }
                Console.WriteLine("Update found: {0}", controller.CurrentUpdate.Version);
                controller.DownloadUpdateAsync();
            };
            controller.DownloadUpdateProgressChanged += delegate (object sender, DownloadUpdateProgressChangedEventArgs e)
            {
                Console.WriteLine("Downloaded {0}% ({1} of {2} bytes)", e.ProgressPercentage, e.DownloadedBytes, e.TotalBytes);
            };
            controller.DownloadUpdateCompleted += delegate (object sender, System.ComponentModel.AsyncCompletedEventArgs e)
            {
                if (e.Error != null)
                {
                    Console.WriteLine("Download failed: " + e.Error.Message);
                }
                else if (controller.ApplyUpdate(ApplyUpdateOptions.KeepOpen))
                {
                    // The launcher applies the update; this program ends when it has finished.
                    Console.WriteLine("Applying the update.");
                }
                done.Set();
            };

            controller.CheckForUpdateAsync();
            done.WaitOne();
        }
    }
}
