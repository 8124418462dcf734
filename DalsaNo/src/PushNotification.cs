/*
 * Sends one iOS push notification over a TLS socket using Apple's binary push frame format.
 * sendMsg loads a client certificate from a file named in app settings under the web app's
 * Documents folder, then opens a TCP connection to the configured host. It authenticates with TLS
 * 1.2, builds a JSON payload and packs it with the device token into an in-memory frame. It writes
 * that frame in one call and closes the connection. The helpers handle big-endian length fields,
 * hex token decoding, server certificate checks and a hex dump for console output.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;

namespace DalsaNo
{
     public class PushNotification
    {
        public void sendMsg(string DeviceToken, string PartyId, string Description)
        {
            int port = 2195;

            String hostname = ConfigurationManager.AppSettings["IosHost"].ToString();
            
            string certPath = HttpContext.Current.Server.MapPath("~/Documents/" + ConfigurationManager.AppSettings["pushiosshuttlewarepro"].ToString());
            byte[] certificateBytes = System.IO.File.ReadAllBytes(certPath);
            string certificatePassword = ConfigurationManager.AppSettings["AppleIphonecertificatepwd"].ToString();
            // MachineKeySet keeps the private key in the machine store, not in a user profile.
            X509Certificate2 clientCertificate = new X509Certificate2(certificateBytes, certificatePassword, X509KeyStorageFlags.MachineKeySet);
            X509Certificate2Collection certificatesCollection = new X509Certificate2Collection(clientCertificate);

            var client = new TcpClient(hostname, port);
            var stream = new SslStream(client.GetStream(), false, new RemoteCertificateValidationCallback(ValidateServerCertificate), null);
            try
            {
                // The final true asks for a revocation check on the server certificate.
                stream.AuthenticateAsClient(hostname, certificatesCollection, SslProtocols.Tls12, true);
            }
            catch (AuthenticationException)
            {
                Console.WriteLine("Authentication failed");
                client.Close();
                // On a failed handshake nothing is sent and the socket is closed.
                return;
            }

            var memoryStream = new MemoryStream();
            var writer = new BinaryWriter(memoryStream);

            int BadgeNo = 0;

            System.Diagnostics.Debug.WriteLine("during testing via device!");
            var payload = new { aps = new { alert = Description.ToString(), sound = "default", badge = BadgeNo.ToString() }, galileoId = PartyId, message = Description.ToString() };

            var js = new JavaScriptSerializer();
            var json = js.Serialize(payload);
            var jsonLength = json.Length;

            if (jsonLength > 256)
            {
                var fallbackPayload = new { aps = new { alert = Description.ToString(), sound = "default", badge = BadgeNo.ToString() }, galileoId = PartyId, message = Description.ToString() };
                json = js.Serialize(fallbackPayload);
            }
            // The frame is written in this order: command byte 2, 4-byte frame length, item 1
            // (device token), then item 2 (JSON payload). Each item is an id byte, a 2-byte length
            // and its data.
            writer.Write((byte)2);
            // The 38 bytes cover the token item (1 + 2 + 32) plus the payload item header (1 + 2),
            // which matches what is written below when the token is 64 hex characters.
            var itemlenth = 38 + json.Length;
            writeIntBytesAsBigEndian(writer, itemlenth, 4);

            writer.Write((byte)1);
            var apnDeviceToken = HexString2Bytes(DeviceToken);
            writeIntBytesAsBigEndian(writer, apnDeviceToken.Length, 2);

            writer.Write(apnDeviceToken);
            writer.Write((byte)2);
            writeIntBytesAsBigEndian(writer, json.Length, 2);
            // ASCII encoding yields one byte per character, so json.Length is also the byte count.
            writer.Write(Encoding.ASCII.GetBytes(json), 0, json.Length);

            writer.Flush();

            // The timeouts are set after the handshake, so they apply only to the frame write.
            stream.ReadTimeout = 5000;
            stream.WriteTimeout = 5000;
            var sd = memoryStream.ToArray();
            System.Diagnostics.Debug.WriteLine("This is being sent...\n\n");
            System.Diagnostics.Debug.WriteLine(sd);
            try
            {
                stream.Write(sd);
                stream.Flush();
            }
            catch
            {
                System.Diagnostics.Debug.WriteLine("Write failed buddy!!");
            }
            client.Close();
            System.Diagnostics.Debug.WriteLine("Client closed.");
        }

        /// <summary>
        /// BitConverter gives bytes in machine order, and reversing them gives big-endian on
        /// little-endian hosts. For example, 300 with a count of 2 becomes 01 2C. A count other
        /// than 2, 4 or 8 writes nothing.
        /// </summary>
        private void writeIntBytesAsBigEndian(BinaryWriter writer, int value, int bytesCount)
        {
            byte[] bytes = null;
            if (bytesCount == 2)
                bytes = BitConverter.GetBytes((short)value);
            else if (bytesCount == 4)
                bytes = BitConverter.GetBytes(value);
            else if (bytesCount == 8)
                bytes = BitConverter.GetBytes((Int64)value);
            if (bytes != null)
            {
                Array.Reverse(bytes);
                writer.Write(bytes, 0, bytesCount);
            }
        }

        public static void WriteMultiLineByteArray(byte[] bytes)
        {
            Console.WriteLine("initial byte array");
            Console.WriteLine("------------------");
            int offset;
            // This prints full 20-byte rows, then the rest on the last line. For 45 bytes it
            // prints rows at offsets 0 and 20, and then bytes 40 to 44.
            for (offset = 0; offset < bytes.Length - 20; offset += 20)
            {
                Console.Write(BitConverter.ToString(bytes, offset, 20));
                Console.WriteLine("-");
            }
            Console.WriteLine(BitConverter.ToString(bytes, offset));
            Console.WriteLine();
        }

        public static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Only a certificate with no policy errors is accepted, so any error makes the
            // handshake fail.
            if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None)
                return true;
            Console.WriteLine("Certificate error: {0}", sslPolicyErrors);
            return false;
        }

        private byte[] HexString2Bytes(string hexString)
        {
            if (hexString == null) return null;
            int len = hexString.Length;
            if (len % 2 == 1) return null;  // string has to be even # of chars. Each pair forms hex
            int len2 = len / 2;
            byte[] ret = new byte[len2];
            try
            {
                // Each pair of characters becomes one byte, so "0aFF" gives 0A FF. If a pair fails
                // to parse, the loop stops and later bytes stay zero.
                for (int i = 0; i != len2; i++)
                {
                    ret[i] = (byte)int.Parse(hexString.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber);
                }
            }
            catch (Exception)
            {
            }
            return ret;
        }
    }
}
