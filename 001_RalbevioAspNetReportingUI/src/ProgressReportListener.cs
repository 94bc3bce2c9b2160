/*
 * Posts each progress report as JSON to a reporting address, one report at a time, through the
 * shared TaskQueue. ReportProgress stores the data in UserData and enqueues Task, which later runs
 * off the caller's thread and serializes UserData into a POST. ReportingURI is set by
 * ProgressReportingUI.Update from a description starting with "ReportingUri". Until it is set,
 * nothing is sent. The first failed post disables all later ones.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;

namespace Ralbevio.AspNet.ReportingUI
{   
    /// <summary>
    /// Class to receive a ProgressReportingUI Update Status and sent it
    /// to the ProgressReporter at the target URI.
    /// </summary>
    public class ProgressReportListener : TaskQueue, IProgressListener
    {
        public ProgressReportListener()
            : base(null)
        {}

        public ProgressReportListener(object userData)
            : base(userData)
        { }

        /// <summary>
        /// Reports the update status to the reporting URI
        /// </summary>
        /// <param name="data">Progress to report.</param>
        public void ReportProgress(ProgressData data)
        {
            // The queued Task reads UserData when it runs, so the data is stored before enqueuing.
            UserData = data;
            base.Enqueue();
        }

        /// <summary>
        /// Private implementation of status action
        /// </summary>
        protected override void Task()
        {   
            // Reports are dropped rather than retried once a post has failed or while no address
            // is known.
            if (!ReportingFailed &&  !string.IsNullOrEmpty(ReportingURI))
            {
                try
                {
                    using (HttpClient client = new HttpClient())
                    {
                        client.BaseAddress = new Uri(ReportingURI);
                        client.DefaultRequestHeaders.Accept.Clear();
                        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                        JavaScriptSerializer serializer = new JavaScriptSerializer();

                        // Reading Result blocks this queue thread until the response arrives.
                        HttpResponseMessage response =
                            client.PostAsync("/api/IISProgressReport/Post",
                             new StringContent(serializer.Serialize(UserData),
                             Encoding.UTF8, "application/json")).Result;

                        if (!response.IsSuccessStatusCode)
                        {
                            ReportingFailed = true;
                        }

                    }
                }
                catch (Exception)
                {
                    // A malformed address or a network error also disables reporting.
                    ReportingFailed = true;
                }
            }
        }

        /// <summary>
        /// Static, so one failure stops reporting for every listener in the process.
        /// </summary>
        private static bool ReportingFailed = false;

        internal static string ReportingURI = null;
    }
}
