/*
 * Sends one push message to an Android device. It serializes a JSON body holding the device token,
 * a notification with the description and a default sound, and a data part carrying the party id.
 * It posts that body to the /fcm/send path of the configured host, authorized with the configured
 * server key. The reply or any web error goes only to debug output, so the caller gets no result
 * back.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace DalsaNo
{
    /// <summary>
    /// Android counterpart of PushNotification: sends a party message to one device through the
    /// push server named by AndroidPushHost, with the key in AndroidPushServerKey.
    /// </summary>
    public class AndroidPushNotification
    {
        public void SendNotification(string DeviceToken, string PartyId, string Description)
        {
            // Both settings are read outside the try, so a missing setting throws to the caller
            // instead of being caught below.
            string hostname = ConfigurationManager.AppSettings["AndroidPushHost"].ToString();
            string serverKey = ConfigurationManager.AppSettings["AndroidPushServerKey"].ToString();

            var payload = new { to = DeviceToken, notification = new { body = Description, sound = "default" }, data = new { galileoId = PartyId, message = Description } };
            var json = new JavaScriptSerializer().Serialize(payload);
            byte[] body = Encoding.UTF8.GetBytes(json);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(hostname + "/fcm/send");
            request.Method = "POST";
            request.ContentType = "application/json";
            request.Headers.Add("Authorization", "key=" + serverKey);
            // ContentLength counts UTF-8 bytes rather than characters, so a description with
            // non-ASCII text still matches what is written.
            request.ContentLength = body.Length;
            request.Timeout = 5000;
            request.ReadWriteTimeout = 5000;
            try
            {
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    System.Diagnostics.Debug.WriteLine(reader.ReadToEnd());
                }
            }
            catch (WebException e)
            {
                // GetResponse also throws WebException on error status codes and on the 5000 ms
                // timeouts, so those failures end here as well; other exception types propagate.
                System.Diagnostics.Debug.WriteLine("Android push failed: " + e.Message);
            }
        }
    }
}
