using System;
using System.Collections.Generic;
using RestSharp;
using SysaVia.Model;

namespace SysaVia.Data
{
    /// <summary>
    /// Client of the company's server. Every call is synchronous, as callers run it on worker
    /// threads, and goes to the address in the environment variable API_URL. A server that cannot
    /// be reached, or refuses the request, gives null, -1 or false instead of an exception.
    /// </summary>
    public class API
    {
        readonly string baseUrl = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("API_URL"))
            ? "http://127.0.0.1:5080/" : Environment.GetEnvironmentVariable("API_URL");

        /// <summary>
        /// Logs in with a stored user's encrypted credentials. ServerUserId > 0 is a known user;
        /// -2 not yet synced to the company system, -3 inactive, anything else unknown.
        /// </summary>
        public Users DirectLogin(string username, string password, int timeout)
        {
            return Login(username, password, timeout);
        }

        /// <summary>
        /// Logs in with credentials typed on the login screen (already encrypted); same answers
        /// as DirectLogin.
        /// </summary>
        public Users LoginNonAsync(string username, string password, int timeout)
        {
            return Login(username, password, timeout);
        }

        /// <summary>
        /// The versionCode of the current Android app in the store, or -1.
        /// </summary>
        public int GetAndroidVersion()
        {
            return Send<int?>("App/AndroidVersion", Method.Get) ?? -1;
        }

        public int GetIOSVersion()
        {
            return Send<int?>("App/IOSVersion", Method.Get) ?? -1;
        }

        /// <summary>
        /// Posts body as JSON to a resource such as "Statistics/UploadApp"; true when accepted.
        /// </summary>
        public bool Post<T>(string resource, T body)
        {
            return Send<bool?>(resource, Method.Post, body) != null;
        }

        /// <summary>
        /// The server stores either every hour or none of them.
        /// </summary>
        public bool RegisterHours(List<HoursNotSynced> hours)
        {
            return Send<bool?>("Hours/Register", Method.Post, hours) != null;
        }

        /// <summary>
        /// Returns the report's server id, or -1.
        /// </summary>
        public int UploadAvvik(AvvikViewModel avvik)
        {
            return Send<int?>("Avvik/Upload", Method.Post, avvik) ?? -1;
        }

        /// <summary>
        /// Attaches Images to the report with ServerAvvikId.
        /// </summary>
        public bool UploadAvvikImage(AvvikViewModel avvik)
        {
            return Send<bool?>("Avvik/UploadImage", Method.Post, avvik) != null;
        }

        /// <summary>
        /// Returns the note's server id, or -1.
        /// </summary>
        public int UploadNote(NoteViewModelApp note)
        {
            return Send<int?>("Notes/Upload", Method.Post, note) ?? -1;
        }

        /// <summary>
        /// Attaches images to a note; the note's server id travels in ServerCompanyId.
        /// </summary>
        public bool UploadNoteImage(NoteViewModelApp note)
        {
            return Send<bool?>("Notes/UploadImage", Method.Post, note) != null;
        }

        /// <summary>
        /// Returns the round as the server stored it, or null.
        /// </summary>
        public ServerVernerunde UploadVernerunde(UploadVernerunde vernerunde)
        {
            return Send<ServerVernerunde>("Vernerunde/Upload", Method.Post, vernerunde);
        }

        /// <summary>
        /// Downloads: the company's or user's rows as the server holds them, or null.
        /// </summary>
        public List<Projects> GetProjects(int serverCompanyId)
        {
            return Send<List<Projects>>("Projects/" + serverCompanyId, Method.Get);
        }

        public List<Activities> GetActivities(int serverCompanyId)
        {
            return Send<List<Activities>>("Activities/" + serverCompanyId, Method.Get);
        }

        public List<TimeTypes> GetTimeTypes(int serverCompanyId)
        {
            return Send<List<TimeTypes>>("TimeTypes/" + serverCompanyId, Method.Get);
        }

        public List<HoursSynced> GetHours(int serverUserId)
        {
            return Send<List<HoursSynced>>("Hours/" + serverUserId, Method.Get);
        }

        public List<NoteSynced> GetNotes(int serverUserId)
        {
            return Send<List<NoteSynced>>("Notes/" + serverUserId, Method.Get);
        }

        public List<AvvikViewModel> GetAvvik(int serverUserId)
        {
            return Send<List<AvvikViewModel>>("Avvik/" + serverUserId, Method.Get);
        }

        public List<ServerVernerunde> GetVernerunder(int serverUserId)
        {
            return Send<List<ServerVernerunde>>("Vernerunde/" + serverUserId, Method.Get);
        }

        /// <summary>
        /// Sends the stored templates' ids and counters; the answer holds the templates to add or
        /// replace and the ids to delete.
        /// </summary>
        public VernerundemalerCollection GetVernerundemaler(int serverCompanyId, List<LocalMal> localMaler)
        {
            return Send<VernerundemalerCollection>("Vernerundemaler/" + serverCompanyId, Method.Post, localMaler);
        }

        /// <summary>
        /// Change checks: true when the server holds a row newer than lastModifiedAuto (-1 = none
        /// stored); false also when the server cannot be reached.
        /// </summary>
        public bool ProjectsChanged(int serverCompanyId, int lastModifiedAuto)
        {
            return Changed("Projects/" + serverCompanyId, lastModifiedAuto);
        }

        public bool ActivitiesChanged(int serverCompanyId, int lastModifiedAuto)
        {
            return Changed("Activities/" + serverCompanyId, lastModifiedAuto);
        }

        public bool TimeTypesChanged(int serverCompanyId, int lastModifiedAuto)
        {
            return Changed("TimeTypes/" + serverCompanyId, lastModifiedAuto);
        }

        public bool HoursChanged(int serverUserId, int lastModifiedAuto)
        {
            return Changed("Hours/" + serverUserId, lastModifiedAuto);
        }

        public bool NotesChanged(int serverUserId, int lastModifiedAuto)
        {
            return Changed("Notes/" + serverUserId, lastModifiedAuto);
        }

        public bool AvvikChanged(int serverUserId, int lastModifiedAuto)
        {
            return Changed("Avvik/" + serverUserId, lastModifiedAuto);
        }

        Users Login(string username, string password, int timeout)
        {
            return Send<Users>("Users/Login", Method.Post, new Users { Username = username, Password = password }, timeout);
        }

        bool Changed(string resource, int lastModifiedAuto)
        {
            return Send<bool?>(resource + "/Changed?since=" + lastModifiedAuto, Method.Get) ?? false;
        }

        /// <summary>
        /// Null (or default) when the server cannot be reached or does not answer with success.
        /// </summary>
        T Send<T>(string resource, Method method, object body = null, int timeout = 0)
        {
            var request = new RestRequest(resource, method);
            if (body != null)
                request.AddJsonBody(body);
            if (timeout > 0)
                request.Timeout = TimeSpan.FromMilliseconds(timeout);

            using (var client = new RestClient(baseUrl))
            {
                var response = client.Execute<T>(request);
                return response.IsSuccessful ? response.Data : default(T);
            }
        }
    }
}
