/*
 * Fills notification templates by swapping ::token:: placeholders for booking, driver, payment and
 * location values, builds the guest-view and transit-tracking links those templates can contain,
 * and delivers finished text as SMS through Twilio or as HTML email through each company's own
 * SMTP settings. Before sending SMS, the senders check the company's "Texting" package usage,
 * start the process-wide Twilio client, queue each send on the thread pool and write a message log
 * entry on the calling thread. All classes share the configuration values read once into static
 * fields, and the send helpers change process-wide ServicePointManager settings. Failures inside
 * the queued sends are caught and dropped, so callers get no result or error from them. A small
 * SQL LIKE style matcher is also offered as a LINQ filter.
 */
using ShuttleQDAL;
using ShuttleQEntities;
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Configuration;
using Twilio;
using Twilio.Clients;
using Microsoft.IdentityModel.Tokens;
using System.Threading;
using Bandwidth.Standard;
using System.Threading.Tasks;
using Bandwidth.Standard.Messaging.Models;
using Bandwidth.Standard.Http.Response;
using Bandwidth.Standard.Messaging;
using System.Net.Mail;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DalsaNo
{
    /// <summary>
    /// Stateless apart from the static configuration fields below, so every method can be called
    /// from any thread that meets its own preconditions.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Twilio account credentials, read once when the class is first used and handed to
        /// TwilioClient.Init by the SMS senders; a missing key leaves the field null.
        /// </summary>
        private static readonly string AccountSid = ConfigurationManager.AppSettings["AccountSid"];
        private static readonly string AuthToken = ConfigurationManager.AppSettings["AuthToken"];
        /// <summary>
        /// Bandwidth settings, read at the same time as the others; a key absent from the config
        /// gives null rather than an error.
        /// </summary>
        private static readonly string BandWidthKey = ConfigurationManager.AppSettings["bandWidthKay"];
        private static readonly string BandWidthUserName = ConfigurationManager.AppSettings["apiUserName"];
        private static readonly string BandWidthPassword = ConfigurationManager.AppSettings["apiPassword"];
        private static readonly string path = ConfigurationManager.AppSettings["GmUrl"];
        private static readonly string Transipath = ConfigurationManager.AppSettings["TrUrl"];
        /// <summary>
        /// Wraps a message and a class name in a fixed two-element error document, e.g. ("Timeout",
        /// "Sender") gives
        /// "&lt;error&gt;&lt;err_msg&gt;Timeout&lt;/err_msg&gt;&lt;err_class&gt;Sender&lt;/err_class&gt;&lt;/error&gt;".
        /// </summary>
        public static string ErrorXml(string message, string className)
        {
            string strErrorXml = string.Empty;
            strErrorXml = strErrorXml + "<error><err_msg>" + message + "</err_msg><err_class>"
                          + className + "</err_class></error>";
            return strErrorXml;
        }

        /// <summary>
        /// Each token step checks for its token and replaces it in the latest text, using
        /// strMessage and notification in turn as input and output; when the token is absent the
        /// latest text is copied across, so every later step sees all earlier replacements. A null
        /// notification throws at the first Contains, and a null party field passed to Replace
        /// removes its token rather than failing.
        /// </summary>
        public static string GetOriginalMessageFromEncodedMessage(string notification, Parties party, string companyId)
        {
            string strMessage = string.Empty;
            //first name
            if (notification.Contains("::p::")) { strMessage = notification.Replace("::p::", party.FirstName + " " + party.LastName); }
            else
            {
                strMessage = notification;
            }
            //phone number
            if (notification.Contains("::#::")) { notification = strMessage.Replace("::#::", party.PhoneNumber); }
            else
            {
                notification = strMessage;
            }
            //hrs
            if (notification.Contains("::t::")) { strMessage = notification.Replace("::t::", party.Res_Hours + ":" + party.Res_Minutes + " " + party.Reserve_day_format); }
            else
            {
                strMessage = notification;
            }
            //date
            if (notification.Contains("::d::")) { notification = strMessage.Replace("::d::", party.Booking_Date.ToString()); }
            else
            {
                notification = strMessage;
            }
            //fromLocation
            if (notification.Contains("::l::")) { strMessage = notification.Replace("::l::", party.LocFrom); }
            else
            {
                strMessage = notification;
            }
            //Direction
            if (notification.Contains("::pd::")) { notification = strMessage.Replace("::pd::", party.Direction); }
            else
            {
                notification = strMessage;
            }
            //arrival
            if (notification.Contains("::c::"))
            {
                // Both counts go through ToString, so an empty child text is treated as zero:
                // adult "2" with child "" gives "2", adult "2" with child "1" gives "3". A
                // non-numeric adult text throws FormatException.
                string child = party.ChildCount.ToString();
                string adult = party.AdultCount.ToString();
                if (child == "") { strMessage = notification.Replace("::c::", (Convert.ToInt16(adult) + Convert.ToInt16(0)).ToString()); }
                else { strMessage = notification.Replace("::c::", (Convert.ToInt16(adult) + Convert.ToInt16(child)).ToString()); }
            }
            else
            {
                strMessage = notification;
            }
            //quotedWait
            if (notification.Contains("::qw::")) { notification = strMessage.Replace("::qw::", party.Wait.ToString()); }
            else
            {
                notification = strMessage;
            }
            //driverName
            if (notification.Contains("::dn::")) { strMessage = notification.Replace("::dn::", party.DriverName); }
            else
            {
                strMessage = notification;
            }
            //driverPhone
            if (notification.Contains("::d#::")) { notification = strMessage.Replace("::d#::", party.DriverPhone); }
            else
            {
                notification = strMessage;
            }
            //pickup location
            if (notification.Contains("::pl::")) { strMessage = notification.Replace("::pl::", party.LocFrom); }
            else
            {
                strMessage = notification;
            }
            //drop location
            if (notification.Contains("::dl::")) { notification = strMessage.Replace("::dl::", party.LocTo); }
            else
            {
                notification = strMessage;
            }
            //Confirmation number
            if (notification.Contains("::cfm::")) { strMessage = notification.Replace("::cfm::", party.Code); }
            else
            {
                strMessage = notification;
            }
            //amount
            if (notification.Contains("::$::")) { notification = strMessage.Replace("::$::", party.TotalCharge.ToString()); }
            else
            {
                notification = strMessage;
            }
            //paymentStatus
            if (notification.Contains("::ps::")) { strMessage = notification.Replace("::ps::", party.PaymentOption.ToString()); }
            else
            {
                strMessage = notification;
            }
            //gm url
            if (notification.Contains("::gmurl::")) { int p = party.PartyId; notification = strMessage.Replace("::gmurl::", GetGuestMobileViewUrl(p)); }
            else
            {
                notification = strMessage;
            }
            // transit UR
            if (notification.Contains("::trurl::")) { int partyId = party.PartyId; strMessage = notification.Replace("::trurl::", GetGuestTransistMobileViewUrl(partyId, party.DriverId, party.FromLocationAddress, party.ToLocationAddress, companyId, party.Code)); }
            else
            {
                // The link is built here even when the template has no ::trurl::; Replace then
                // changes nothing, but the lookup still runs, so every call needs a party findable
                // by companyId and Code.
                int partyId = party.PartyId;
                strMessage = notification.Replace("::trurl::", GetGuestTransistMobileViewUrl(partyId, party.DriverId, party.FromLocationAddress, party.ToLocationAddress, companyId, party.Code));
            }
            // The last step wrote into strMessage, so it holds the fully substituted text.
            return strMessage;
        }

        /// <summary>
        /// Same token scheme as the Party-based method, but every value arrives as text, the date
        /// is parsed and shown in the culture's short date pattern, ::$:: and ::ps:: are skipped
        /// when opaque is true, and five more tokens (::wt::, ::ccn::, ::cc#::, ::ladr::, ::lph::)
        /// are handled after the guest link.
        /// </summary>
        public static string GetOriginalMessageFromEncodedMessageManage(string notification, string firstName, string lastName, string phoneNumber,
     string hrs, string mins, string AMPM, string date, string adultCount, string childCount, string fromLocation, string ToLocation, string Direction, string quotedWait,
     string driverName, string driverPhone, string confirmationNumber, string amount, string paymentStatus, string pid, string waitType,
     string confirmationCardPhone, string confirmationCardName, string locationAddress, string locationPhone, bool opaque)
        {
            string strMessage = string.Empty;
            //first name
            if (notification.Contains("::p::")) { strMessage = notification.Replace("::p::", firstName + " " + lastName); }
            else
            {
                strMessage = notification;
            }
            //phone number
            if (notification.Contains("::#::")) { notification = strMessage.Replace("::#::", phoneNumber); }
            else
            {
                notification = strMessage;
            }
            //hrs
            if (notification.Contains("::t::")) { strMessage = notification.Replace("::t::", hrs + ":" + mins + " " + AMPM); }
            else
            {
                strMessage = notification;
            }
            //date
            if (notification.Contains("::d::")) { notification = strMessage.Replace("::d::", Convert.ToDateTime(date).ToString("d")); }
            else
            {
                notification = strMessage;
            }
            //fromLocation
            if (notification.Contains("::l::")) { strMessage = notification.Replace("::l::", fromLocation); }
            else
            {
                strMessage = notification;
            }
            //Direction
            if (notification.Contains("::pd::")) { notification = strMessage.Replace("::pd::", Direction); }
            else
            {
                notification = strMessage;
            }
            //arrival
            if (notification.Contains("::c::"))
            {
                // Sums adult and child counts as Int16 values: "2" and "" give "2", "2" and "1"
                // give "3"; an empty adult count throws FormatException.
                if (childCount == "") { strMessage = notification.Replace("::c::", (Convert.ToInt16(adultCount) + Convert.ToInt16(0)).ToString()); }
                else { strMessage = notification.Replace("::c::", (Convert.ToInt16(adultCount) + Convert.ToInt16(childCount)).ToString()); }
            }
            else
            {
                strMessage = notification;
            }
            //quotedWait
            if (notification.Contains("::qw::")) { notification = strMessage.Replace("::qw::", quotedWait); }
            else
            {
                notification = strMessage;
            }
            //driverName
            if (notification.Contains("::dn::")) { strMessage = notification.Replace("::dn::", driverName); }
            else
            {
                strMessage = notification;
            }
            //driverPhone
            if (notification.Contains("::d#::")) { notification = strMessage.Replace("::d#::", driverPhone); }
            else
            {
                notification = strMessage;
            }
            //pickup location
            if (notification.Contains("::pl::")) { strMessage = notification.Replace("::pl::", fromLocation); }
            else
            {
                strMessage = notification;
            }
            //drop location
            if (notification.Contains("::dl::")) { notification = strMessage.Replace("::dl::", ToLocation); }
            else
            {
                notification = strMessage;
            }
            //Confirmation number
            if (notification.Contains("::cfm::")) { strMessage = notification.Replace("::cfm::", confirmationNumber); }
            else
            {
                strMessage = notification;
            }
            // When opaque is true the ::$:: and ::ps:: tokens are not replaced and stay in the
            // text as written.
            if (!opaque)
            {
                //amount
                if (notification.Contains("::$::")) { notification = strMessage.Replace("::$::", amount); }
                else
                {
                    notification = strMessage;
                }
                //paymentStatus
                if (notification.Contains("::ps::")) { strMessage = notification.Replace("::ps::", paymentStatus); }
                else
                {
                    strMessage = notification;
                }
            }
            else
            {
                strMessage = notification;
            }
            //gm url
            if (notification.Contains("::gmurl::")) { notification = strMessage.Replace("::gmurl::", GetGuestMobileViewUrl(Convert.ToInt32(pid))); }
            else
            {
                notification = strMessage.Replace("::gmurl::", GetGuestMobileViewUrl(Convert.ToInt32(pid)));
            }
            //wait Type
            if (notification.Contains("::wt::")) { strMessage = notification.Replace("::wt::", waitType); }
            else
            {
                strMessage = notification;
            }
            //confirmationCardName
            if (notification.Contains("::ccn::")) { strMessage = strMessage.Replace("::ccn::", confirmationCardName); }
            //confirmationCardPhone
            if (notification.Contains("::cc#::")) { notification = strMessage.Replace("::cc#::", confirmationCardPhone); }
            else
            {
                notification = strMessage;
            }
            //locationAddress
            if (notification.Contains("::ladr::")) { strMessage = notification.Replace("::ladr::", locationAddress); }
            else
            {
                strMessage = notification;
            }
            //locationPhone
            if (notification.Contains("::lph::")) { notification = strMessage.Replace("::lph::", locationPhone); }
            else
            {
                notification = strMessage;
            }

            // The final step wrote into notification, so that is the variable returned here.
            return notification;
        }

        /// <summary>
        /// Same as GetOriginalMessageFromEncodedMessageManage apart from two formats: the ::t::
        /// parts are joined with no separators, and ::d:: shows a full date and time.
        /// </summary>
        public static string GetEncodedMessageInManagerAlertCancel(string notification, string firstName, string lastName, string phoneNumber,
string hrs, string mins, string AMPM, string date, string adultCount, string childCount, string fromLocation, string ToLocation, string Direction, string quotedWait,
string driverName, string driverPhone, string confirmationNumber, string amount, string paymentStatus, string pid, string waitType,
string confirmationCardPhone, string confirmationCardName, string locationAddress, string locationPhone, bool opaque)
        {
            string strMessage = string.Empty;
            //first name
            if (notification.Contains("::p::")) { strMessage = notification.Replace("::p::", firstName + " " + lastName); }
            else
            {
                strMessage = notification;
            }
            //phone number
            if (notification.Contains("::#::")) { notification = strMessage.Replace("::#::", phoneNumber); }
            else
            {
                notification = strMessage;
            }
            //hrs
            if (notification.Contains("::t::")) { strMessage = notification.Replace("::t::", hrs + mins + AMPM); }
            else
            {
                strMessage = notification;
            }

            //date
            if (notification.Contains("::d::")) { notification = strMessage.Replace("::d::", Convert.ToDateTime(date).ToString("MM/dd/yyyy h:mm tt")); }
            else
            {
                notification = strMessage;
            }
            //fromLocation
            if (notification.Contains("::l::")) { strMessage = notification.Replace("::l::", fromLocation); }
            else
            {
                strMessage = notification;
            }
            //Direction
            if (notification.Contains("::pd::")) { notification = strMessage.Replace("::pd::", Direction); }
            else
            {
                notification = strMessage;
            }
            //arrival
            if (notification.Contains("::c::"))
            {
                if (childCount == "") { strMessage = notification.Replace("::c::", (Convert.ToInt16(adultCount) + Convert.ToInt16(0)).ToString()); }
                else { strMessage = notification.Replace("::c::", (Convert.ToInt16(adultCount) + Convert.ToInt16(childCount)).ToString()); }
            }
            else
            {
                strMessage = notification;
            }
            //quotedWait
            if (notification.Contains("::qw::")) { notification = strMessage.Replace("::qw::", quotedWait); }
            else
            {
                notification = strMessage;
            }
            //driverName
            if (notification.Contains("::dn::")) { strMessage = notification.Replace("::dn::", driverName); }
            else
            {
                strMessage = notification;
            }
            //driverPhone
            if (notification.Contains("::d#::")) { notification = strMessage.Replace("::d#::", driverPhone); }
            else
            {
                notification = strMessage;
            }
            //pickup location
            if (notification.Contains("::pl::")) { strMessage = notification.Replace("::pl::", fromLocation); }
            else
            {
                strMessage = notification;
            }
            //drop location
            if (notification.Contains("::dl::")) { notification = strMessage.Replace("::dl::", ToLocation); }
            else
            {
                notification = strMessage;
            }
            //Confirmation number
            if (notification.Contains("::cfm::")) { strMessage = notification.Replace("::cfm::", confirmationNumber); }
            else
            {
                strMessage = notification;
            }
            if (!opaque)
            {
                //amount
                if (notification.Contains("::$::")) { notification = strMessage.Replace("::$::", amount); }
                else
                {
                    notification = strMessage;
                }
                //paymentStatus
                if (notification.Contains("::ps::")) { strMessage = notification.Replace("::ps::", paymentStatus); }
                else
                {
                    strMessage = notification;
                }
            }
            else
            {
                strMessage = notification;
            }
            //gm url
            if (notification.Contains("::gmurl::")) { notification = strMessage.Replace("::gmurl::", GetGuestMobileViewUrl(Convert.ToInt32(pid))); }
            else
            {
                notification = strMessage.Replace("::gmurl::", GetGuestMobileViewUrl(Convert.ToInt32(pid)));
            }
            //wait Type
            if (notification.Contains("::wt::")) { strMessage = notification.Replace("::wt::", waitType); }
            else
            {
                strMessage = notification;
            }
            //confirmationCardName
            if (notification.Contains("::ccn::")) { strMessage = strMessage.Replace("::ccn::", confirmationCardName); }
            //confirmationCardPhone
            if (notification.Contains("::cc#::")) { notification = strMessage.Replace("::cc#::", confirmationCardPhone); }
            else
            {
                notification = strMessage;
            }
            //locationAddress
            if (notification.Contains("::ladr::")) { strMessage = notification.Replace("::ladr::", locationAddress); }
            else
            {
                strMessage = notification;
            }
            //locationPhone
            if (notification.Contains("::lph::")) { notification = strMessage.Replace("::lph::", locationPhone); }
            else
            {
                notification = strMessage;
            }
            return notification;

        }


        /// <summary>
        /// The driverId argument is replaced by DriverId_Fk from the first row of the code lookup,
        /// which is called with a fixed third argument. The two address arguments do not appear in
        /// the link. A DBNull driver id becomes "" and fails in Convert.ToInt32.
        /// </summary>
        private static string GetGuestTransistMobileViewUrl(int pid, int? driverId, string fromLocationAddress, string toLocationAddress, string companyId, string code)
        {

            AllParities objParties = new AllParities();
            DataSet partyInfo = objParties.PartyInfoByCode(companyId, code, "123456");
            driverId = Convert.ToInt32(partyInfo.Tables["Table"].Rows[0]["DriverId_Fk"].ToString());
            // The query string carries "pid|driverId|companyId" as ASCII, e.g. "42|7|3" for party
            // 42, driver 7, company 3.
            var vsession = Encoding.ASCII.GetBytes(pid + "|" + driverId + "|" + companyId);
            // Base64UrlEncoder uses '-' and '_' and drops padding, so the value needs no further
            // URL escaping; the link starts with a space, which lands in the message before it.
            var buttonLink = " http://" + path + "/IntrnsistGPS.aspx?qs=" + Base64UrlEncoder.Encode(vsession);
            return buttonLink;
        }

        /// <summary>
        /// Looks up the company's time zone identifier and converts the server's local current time
        /// into it; ConvertTimeBySystemTimeZoneId throws if the identifier is unknown to the
        /// server, and a company with no row makes Rows[0] throw.
        /// </summary>
        public static DateTime GetCompanyTimeZone(int companyId)
        {
            GpsDAL objgps = new GpsDAL();
            DataSet ds = new DataSet();
            ds = objgps.GetCompanyTimeZone(companyId);
            DateTime companyTime = Convert.ToDateTime(TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, ds.Tables[0].Rows[0]["Identifier"].ToString()));
            return companyTime;
        }

        private static string GetGuestMobileViewUrl(int pid)
        {
            var buttonLink = " http://" + path + "/gm.aspx?qs=" + pid;
            return buttonLink;
        }

        /// <summary>
        /// phoneNumbers is a comma-separated list; the sender number comes from the company record,
        /// and nothing is sent unless the company's package has a Texting feature row whose seventh
        /// column is not "0".
        /// </summary>
        public static void SendMessageTwilio(string phoneNumbers, string message, int partyId, string identifier, string companyId, string username,
      string communicationType, string actionType)
        {
            AllParities obj = new AllParities();
            Messagelog objlog = new Messagelog();
            DataSet ds = new DataSet();
            DataSet dscom = obj.GetCompanymaster(Convert.ToInt32(companyId));
            string twilioNumber = dscom.Tables[0].Rows[0]["TwilioNumber"].ToString();
            //check the usages
            DataSet pkusages = obj.GetCurrentPackageUsage(Convert.ToInt32(companyId));
            if (pkusages != null)
            {
                // SingleOrDefault returns null when the package has no Texting row, so nothing is
                // sent, and throws InvalidOperationException when it has more than one.
                var textingFeature = pkusages.Tables[0].Select("FeatureName = 'Texting'").SingleOrDefault();
                if (textingFeature != null)
                {
                    // Compared as text, so any value whose text is not exactly "0" allows sending,
                    // including DBNull, whose text is "".
                    if (textingFeature.ItemArray.GetValue(6).ToString() != "0")
                    {
                        string[] phones = phoneNumbers.Split(',');
                        // Sets the process-wide default Twilio client that SendAsynMessageTwilio
                        // uses on pool threads, so it must run before any send is queued.
                        Twilio.TwilioClient.Init(AccountSid, AuthToken);
                        // The loop stops before the last piece: "555,666," splits into "555",
                        // "666" and "", and the first two are sent; "555,666" sends only "555".
                        for (int i = 0; i < phones.Length - 1; i++)
                        {
                            string number = phones[i];
                            // Empty entries and the literal "No Phone" entry are skipped, so they
                            // are neither sent nor logged.
                            if (number != "" && number != "No Phone")
                            {
                                // number is declared inside the loop body, so each queued delegate
                                // captures its own value; the send runs later on a pool thread and
                                // its errors are dropped there.
                                ThreadPool.QueueUserWorkItem(delegate
                                {
                                    SendAsynMessageTwilio(number, message, partyId, Convert.ToInt32(companyId), username, identifier, communicationType, actionType, twilioNumber);
                                });
                                // Logged on this thread straight after queueing, so the log entry
                                // exists whether or not the queued send later succeeds.
                                ds = objlog.InsertMessageLog(twilioNumber, number, message, partyId, Convert.ToInt32(companyId), username,
                                identifier, communicationType, actionType);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same package gate and list handling as SendMessageTwilio, but each number has its dashes
        /// removed and the send goes through the Twilio path with the company's Twilio number.
        /// </summary>
        public static void SendMessageBandWidth(string phoneNumbers, string message, int partyId, string identifier, string companyId, string username,
    string communicationType, string actionType)
        {
            AllParities obj = new AllParities();
            Messagelog objlog = new Messagelog();
            DataSet ds = new DataSet();
            DataSet dscom = obj.GetCompanymaster(Convert.ToInt32(companyId));
            string twilioNumber = dscom.Tables[0].Rows[0]["TwilioNumber"].ToString();
            string bandWidthNumber = dscom.Tables[0].Rows[0]["BandWidth"].ToString();
            string applicationid = WebConfigurationManager.AppSettings["bandWidthPwd"];
            //check the usages
            DataSet pkusages = obj.GetCurrentPackageUsage(Convert.ToInt32(companyId));
            if (pkusages != null)
            {
                var textingFeature = pkusages.Tables[0].Select("FeatureName = 'Texting'").SingleOrDefault();
                if (textingFeature != null)
                {
                    if (textingFeature.ItemArray.GetValue(6).ToString() != "0")
                    {
                        string[] phones = phoneNumbers.Split(',');

                        for (int i = 0; i < phones.Length - 1; i++)
                        {
                            // Re-initialises the same process-wide Twilio client for every number,
                            // with the same credentials each time.
                            Twilio.TwilioClient.Init(AccountSid, AuthToken);
                            // "555-123-4567" becomes "5551234567"; there is no empty or "No Phone"
                            // filter here, so the empty piece from a doubled comma is still queued
                            // and logged.
                            string number = phones[i].Replace("-", "");
                            // Any exception from queueing or logging is caught, so the loop goes
                            // on to the next number and the caller is not told.
                            try
                            {
                                ThreadPool.QueueUserWorkItem(delegate
                                {
                                    SendAsynMessageTwilio(number, message, partyId, Convert.ToInt32(companyId), username, identifier, communicationType, actionType, twilioNumber);
                                });
                                ds = objlog.InsertMessageLog(twilioNumber, number, message, partyId, Convert.ToInt32(companyId), username,
                                   identifier, communicationType, actionType);
                            }
                            catch (Exception) { }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The old client's SendMessage, handed on to the message resource of the current API.
        /// </summary>
        static Twilio.Rest.Api.V2010.Account.MessageResource SendMessage(this TwilioRestClient client, string from, string to, string body)
        {
            // Passing client sends through that client's own credentials instead of the default
            // set by TwilioClient.Init.
            return Twilio.Rest.Api.V2010.Account.MessageResource.Create(to: new Twilio.Types.PhoneNumber(to), from: new Twilio.Types.PhoneNumber(from), body: body, client: client);
        }

        /// <summary>
        /// Sends with an explicit client through the SendMessage extension above; the created
        /// message resource is discarded.
        /// </summary>
        static void SendAsynMessage1(TwilioRestClient client, string number, string message, int partyId, int companyId, string username, string identifier,
        string communicationType, string actionType, string twilioNumber)
        {
            // string.Format with no arguments still parses the text, so a message with an unpaired
            // brace or "{0}" throws FormatException, and "{{" is sent as "{".
            var result = client.SendMessage(twilioNumber, number, string.Format(message));
        }

        /// <summary>
        /// Relies on TwilioClient.Init having run first, since no client is passed to Create; any
        /// exception, including a FormatException from the message text, is swallowed.
        /// </summary>
        static void SendAsynMessageTwilio(string number, string message, int partyId, int companyId, string username, string identifier,
        string communicationType, string actionType, string twilioNumber)
        {
            try
            {
                // These ServicePointManager settings are process-wide and apply to every later
                // HTTP connection in the application, not only this request.
                ServicePointManager.Expect100Continue = true;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                // MessageResource.Create blocks until the API replies; the returned resource is
                // not read, so delivery status is not checked here.
                var task = Twilio.Rest.Api.V2010.Account.MessageResource.Create(
                   from: new Twilio.Types.PhoneNumber(twilioNumber),
                   to: new Twilio.Types.PhoneNumber(number),
                   body: string.Format(message)
               );
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Sends one message through the Bandwidth messaging API, with the sender number,
        /// application id and API credentials all passed in by the caller.
        /// </summary>
        static void sendAsycBandWidthMsg(string number, string message, int partyId, int companyId, string username,
        string identifier, string communicationType, string actionType, string bendWidthNumber, string Applicationid,
        string ApiUserName, string ApiPassword)
        {

            try
            {
                ServicePointManager.Expect100Continue = true;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                // Targets the production environment and authenticates messaging calls with basic
                // credentials.
                BandwidthClient client = new BandwidthClient.Builder()
                .Environment(Bandwidth.Standard.Environment.Production)
                .MessagingBasicAuthCredentials(ApiUserName, ApiPassword)
                .Build();
                // The request holds a single recipient built from number, sent from
                // bendWidthNumber under the given application.
                var body = new MessageRequest()
                {
                    ApplicationId = Applicationid,
                    To = new List<string> { number },
                    From = bendWidthNumber,
                    Text = message
                };
                // The returned task is neither awaited nor kept, so this method returns while the
                // request may still be running and never reads its response.
                Task<ApiResponse<BandwidthMessage>> apiResponse = client.Messaging.APIController.CreateMessageAsync("YOUR_BANDWIDTH_ACCOUNT_ID", body);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Sends assignedMessage as an HTML email to Mail using the company's SMTP settings; an
        /// empty Mail does nothing, and the actual send happens later on a pool thread.
        /// </summary>
        public static void SendSmsEmail(string Mail, string assignedMessage, int Partyid, string companyId, string companyname, string username,
       string identifier, string communicationType, string actionType, string subject)
        {
            AllParities obj = new AllParities();
            try
            {
                if (Mail != "")
                {
                    DataSet ds = obj.GetCompanymaster(Convert.ToInt32(companyId));
                    // The company name comes from the first row of the company record, which is
                    // also what the SMTP settings are read from.
                    string companyName = ds.Tables[0].Rows[0]["CompanyName"].ToString();
                    if (ds != null)
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            // ds is captured by the delegate and read later on the pool thread for
                            // host, port, credentials and SSL.
                            ThreadPool.QueueUserWorkItem(delegate
                            {
                                // Every "+1" in the address is removed, e.g. "+15551234567"
                                // becomes "5551234567".
                                SendSmsAsynMailMessage(ds, Mail.Replace("+1", ""), assignedMessage, companyName, Partyid, username,
                                  Convert.ToInt32(companyId), identifier, communicationType, actionType, subject);
                            });
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Builds a fresh SMTP client from the company row on each call; a missing column, an
        /// unparsable Port or EnableSSL, or any send failure is caught and the mail is dropped
        /// without notice.
        /// </summary>
        static void SendSmsAsynMailMessage(DataSet ds, string mail, string assignedMessage, string companyName, int partyid, string username,
            int companyid, string identifier, string communicationType, string actionType, string subject)
        {
            try
            {
                SmtpClient client = new SmtpClient();
                client.UseDefaultCredentials = false;
                client.Host = ds.Tables[0].Rows[0]["Host"].ToString();
                client.Port = Convert.ToInt32(ds.Tables[0].Rows[0]["Port"].ToString());
                client.Credentials = new System.Net.NetworkCredential(ds.Tables[0].Rows[0]["UserName"].ToString(), ds.Tables[0].Rows[0]["Password"].ToString());
                client.EnableSsl = Convert.ToBoolean(ds.Tables[0].Rows[0]["EnableSSL"].ToString());
                MailMessage message = new MailMessage();
                message.IsBodyHtml = true;
                message.BodyEncoding = UTF8Encoding.UTF8;
                // The body is given only as an HTML alternate view; message.Body itself stays
                // empty.
                AlternateView htmlView = AlternateView.CreateAlternateViewFromString(assignedMessage, null, "text/html");
                // The sender address is the SMTP user name, shown with the company name as its
                // display name.
                message.From = new MailAddress(ds.Tables[0].Rows[0]["UserName"].ToString(), companyName);
                message.Priority = MailPriority.Normal;
                message.AlternateViews.Add(htmlView);
                // MailAddressCollection.Add parses the text, so a malformed address throws
                // FormatException here, which the catch swallows.
                message.To.Add(mail);
                message.Subject = subject;
                // Send is synchronous, which is acceptable here because this method already runs
                // on a pool thread.
                client.Send(message);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Lazy filter: nothing runs until the result is enumerated, and then the pattern is
        /// converted to a regex again for each element.
        /// </summary>
        public static IEnumerable<T> Like<T>(this IEnumerable<T> source, Func<T, string> selector, string pattern)
        {
            return source.Where(t => IsSqlLikeMatch(selector(t), pattern));
        }
        /// <summary>
        /// Turns a LIKE pattern into a regex: "J%n" becomes "J.*?n" and matches "John"; "a.b" stays
        /// a literal dot because of the escape; "[ab]%" becomes "[ab].*?".
        /// </summary>
        public static bool IsSqlLikeMatch(string input, string pattern)
        {
            // Escaping first makes regex metacharacters in the pattern literal; % and _ are not
            // touched by Regex.Escape, so they survive for the next step.
            pattern = Regex.Escape(pattern);
            pattern = pattern.Replace("%", ".*?").Replace("_", ".");
            // Undoes the escaping of [, ] and ^ so that bracket character classes such as [a-c] or
            // [^x] keep working.
            pattern = pattern.Replace(@"\[", "[").Replace(@"\]", "]").Replace(@"\^", "^");
            // The regex has no anchors, so a match anywhere counts: "a_c" matches "xabcx". Case is
            // ignored, and a null input throws ArgumentNullException.
            return Regex.IsMatch(input, pattern, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Same steps as GetOriginalMessageFromEncodedMessageManage, except that ::gmurl:: is
        /// handled last and through the public string overload, so pid is not parsed as a number
        /// and the link is built only when the token is present.
        /// </summary>
        public static string GetOriginalMessageFromEncodedMessageDataset(string notification, string firstName, string lastName, string phoneNumber,
string hrs, string mins, string AMPM, string date, string adultCount, string childCount, string fromLocation, string ToLocation, string Direction, string quotedWait,
string driverName, string driverPhone, string confirmationNumber, string amount, string paymentStatus, string pid, string waitType,
string confirmationCardPhone, string confirmationCardName, string locationAddress, string locationPhone, bool opaque)
        {
            string strMessage = string.Empty;
            //first name
            if (notification.Contains("::p::")) { strMessage = notification.Replace("::p::", firstName + " " + lastName); }
            else
            {
                strMessage = notification;
            }
            //phone number
            if (notification.Contains("::#::")) { notification = strMessage.Replace("::#::", phoneNumber); }
            else
            {
                notification = strMessage;
            }
            //hrs
            if (notification.Contains("::t::")) { strMessage = notification.Replace("::t::", hrs + ":" + mins + " " + AMPM); }
            else
            {
                strMessage = notification;
            }
            //date
            if (notification.Contains("::d::")) { notification = strMessage.Replace("::d::", Convert.ToDateTime(date).ToString("d")); }
            else
            {
                notification = strMessage;
            }
            //fromLocation
            if (notification.Contains("::l::")) { strMessage = notification.Replace("::l::", fromLocation); }
            else
            {
                strMessage = notification;
            }
            //Direction
            if (notification.Contains("::pd::")) { notification = strMessage.Replace("::pd::", Direction); }
            else
            {
                notification = strMessage;
            }
            //arrival
            if (notification.Contains("::c::"))
            {
                if (childCount == "") { strMessage = notification.Replace("::c::", (Convert.ToInt16(adultCount) + Convert.ToInt16(0)).ToString()); }
                else { strMessage = notification.Replace("::c::", (Convert.ToInt16(adultCount) + Convert.ToInt16(childCount)).ToString()); }
            }
            else
            {
                strMessage = notification;
            }
            //quotedWait
            if (notification.Contains("::qw::")) { notification = strMessage.Replace("::qw::", quotedWait); }
            else
            {
                notification = strMessage;
            }
            //driverName
            if (notification.Contains("::dn::")) { strMessage = notification.Replace("::dn::", driverName); }
            else
            {
                strMessage = notification;
            }
            //driverPhone
            if (notification.Contains("::d#::")) { notification = strMessage.Replace("::d#::", driverPhone); }
            else
            {
                notification = strMessage;
            }
            //pickup location
            if (notification.Contains("::pl::")) { strMessage = notification.Replace("::pl::", fromLocation); }
            else
            {
                strMessage = notification;
            }
            //drop location
            if (notification.Contains("::dl::")) { notification = strMessage.Replace("::dl::", ToLocation); }
            else
            {
                notification = strMessage;
            }
            //Confirmation number
            if (notification.Contains("::cfm::")) { strMessage = notification.Replace("::cfm::", confirmationNumber); }
            else
            {
                strMessage = notification;
            }
            if (!opaque)
            {
                //amount
                if (notification.Contains("::$::")) { notification = strMessage.Replace("::$::", amount); }
                else
                {
                    notification = strMessage;
                }
                //paymentStatus
                if (notification.Contains("::ps::")) { strMessage = notification.Replace("::ps::", paymentStatus); }
                else
                {
                    strMessage = notification;
                }
            }
            else
            {
                strMessage = notification;
            }

            //wait Type
            if (notification.Contains("::wt::")) { strMessage = notification.Replace("::wt::", waitType); }
            else
            {
                strMessage = notification;
            }
            //confirmationCardName
            if (notification.Contains("::ccn::")) { strMessage = strMessage.Replace("::ccn::", confirmationCardName); }
            //confirmationCardPhone
            if (notification.Contains("::cc#::")) { notification = strMessage.Replace("::cc#::", confirmationCardPhone); }
            else
            {
                notification = strMessage;
            }
            //locationAddress
            if (notification.Contains("::ladr::")) { strMessage = notification.Replace("::ladr::", locationAddress); }
            else
            {
                strMessage = notification;
            }
            //locationPhone
            if (notification.Contains("::lph::")) { notification = strMessage.Replace("::lph::", locationPhone); }
            else
            {
                notification = strMessage;
            }
            //gm url
            if (notification.Contains("::gmurl::")) { notification = notification.Replace("::gmurl::", GetGuestMobileViewUrl(pid)); }
            else
            {
                strMessage = notification;
            }
            return notification;
        }

        /// <summary>
        /// A pid of "0" returns a fixed text with no query string; any other value gives an https
        /// gm.aspx link on one of two fixed hosts.
        /// </summary>
        public static string GetGuestMobileViewUrl(string pid)
        {
            if (pid == "0")
            {
                return " www.guestview.example/2345678999";
            }
            else
            {
                // HttpContext.Current is null outside a request thread, such as a thread-pool work
                // item, and this line then throws NullReferenceException; the host is picked by
                // whether the current request's host contains the first host's domain.
                if (HttpContext.Current.Request.Url.Host.Contains("guestview.example"))
                {
                    return "https://www.guestview.example/gm.aspx?qs=" + pid;
                }
                else
                {
                    return "https://www.guestview-alt.example/gm.aspx?qs=" + pid;
                }
            }
        }


    }
}
