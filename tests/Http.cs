/*
 * Gives the tests blocking GET and POST calls to the running services, writing bodies and reading
 * replies as JSON with DataContractJsonSerializer.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Tests
{
    /// <summary>
    /// Calls the started services (start.sh) over HTTP. SERVICES_URL points at them; by default
    /// they are on this machine.
    /// </summary>
    static class Http
    {
        /// <summary>
        /// SERVICES_URL, when set, replaces the local address. Paths are appended as they are, so
        /// each must start with a slash.
        /// </summary>
        static readonly string BaseUrl = Environment.GetEnvironmentVariable("SERVICES_URL") ?? "http://localhost:8080";
        /// <summary>
        /// One client is shared by all calls.
        /// </summary>
        static readonly HttpClient Client = new HttpClient();

        public static T Get<T>(string path)
        {
            return Read<T>(Client.GetAsync(BaseUrl + path).Result);
        }

        public static void Send(string path)
        {
            // The reply is disposed without a status check, so an error status does not throw.
            Client.GetAsync(BaseUrl + path).Result.Dispose();
        }

        public static T Post<T>(string path, object body)
        {
            var stream = new MemoryStream();
            // The serializer is built for the body's runtime type rather than object, so that
            // type's members are written.
            new DataContractJsonSerializer(body.GetType()).WriteObject(stream, body);
            var content = new StringContent(Encoding.UTF8.GetString(stream.ToArray()), Encoding.UTF8, "application/json");
            return Read<T>(Client.PostAsync(BaseUrl + path, content).Result);
        }

        static T Read<T>(HttpResponseMessage reply)
        {
            // A non-success status throws here, before any parsing.
            reply.EnsureSuccessStatusCode();
            return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(reply.Content.ReadAsStreamAsync().Result);
        }
    }
}
