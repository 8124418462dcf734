// Stand-in for the Bandwidth messaging SDK (Bandwidth.Standard), which no registry here serves.
// It holds just the members that Helper.sendAsycBandWidthMsg calls: a client built with basic
// credentials that posts one text message to the messaging API and hands back its reply.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using Bandwidth.Standard.Http.Response;
using Bandwidth.Standard.Messaging;
using Bandwidth.Standard.Messaging.Models;

namespace Bandwidth.Standard
{
    public enum Environment
    {
        Production
    }

    public class BandwidthClient
    {
        public MessagingClient Messaging { get; private set; }

        public class Builder
        {
            string baseUrl;
            string userName;
            string password;

            public Builder Environment(Environment environment)
            {
                baseUrl = "https://messaging.bandwidth.com/api/v2";
                return this;
            }

            public Builder MessagingBasicAuthCredentials(string userName, string password)
            {
                this.userName = userName;
                this.password = password;
                return this;
            }

            public BandwidthClient Build()
            {
                return new BandwidthClient { Messaging = new MessagingClient(new APIController(baseUrl, userName, password)) };
            }
        }
    }
}

namespace Bandwidth.Standard.Messaging
{
    public class MessagingClient
    {
        public MessagingClient(APIController controller)
        {
            APIController = controller;
        }

        public APIController APIController { get; private set; }
    }

    public class APIController
    {
        readonly string baseUrl;
        readonly string credentials;

        public APIController(string baseUrl, string userName, string password)
        {
            this.baseUrl = baseUrl;
            credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password));
        }

        /// <summary>
        /// Posts the message for the account and returns the status code with the message the
        /// server sent back.
        /// </summary>
        public async Task<ApiResponse<BandwidthMessage>> CreateMessageAsync(string accountId, MessageRequest body)
        {
            var serializer = new JavaScriptSerializer();
            using (var http = new HttpClient())
            {
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", credentials);
                // JavaScriptSerializer writes the property names as declared (ApplicationId, To,
                // From, Text), whereas the real SDK serializes this model with camelCase JSON
                // names.
                var content = new StringContent(serializer.Serialize(body), Encoding.UTF8, "application/json");
                HttpResponseMessage reply = await http.PostAsync(baseUrl + "/users/" + accountId + "/messages", content);
                string text = await reply.Content.ReadAsStringAsync();
                // A status outside the 2xx range throws HttpRequestException in this stub, where
                // the real SDK throws its own API exception type that carries the status code and
                // reply.
                reply.EnsureSuccessStatusCode();
                return new ApiResponse<BandwidthMessage>((int)reply.StatusCode, serializer.Deserialize<BandwidthMessage>(text));
            }
        }
    }
}

namespace Bandwidth.Standard.Messaging.Models
{
    public class MessageRequest
    {
        public string ApplicationId { get; set; }
        public List<string> To { get; set; }
        public string From { get; set; }
        public string Text { get; set; }
    }

    public class BandwidthMessage
    {
        public string Id { get; set; }
        public string Text { get; set; }
    }
}

namespace Bandwidth.Standard.Http.Response
{
    public class ApiResponse<T>
    {
        public ApiResponse(int statusCode, T data)
        {
            StatusCode = statusCode;
            Data = data;
        }

        public int StatusCode { get; private set; }
        public T Data { get; private set; }
    }
}
