using System;
using System.ComponentModel;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Action_
{
    /// <summary>
    /// Sends an HTTP request (method, address, optional body of the chosen content type).
    /// </summary>
    [Serializable]
    [Guid("9807B053-197E-426D-84DA-EC287F85A254")]
    [ActionGUILocalizedName("Common.Action.HttpRequestAction")]
    [ActionTargetHost(ActionTarget.Server)]
    [GardalorSerializable]
    public class HttpRequestAction : InternalAction
    {
        private string url;
        private HttpRequestMethod method;
        private HttpContentType contentType;
        private string body;

        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        public HttpRequestMethod Method
        {
            get { return method; }
            set { method = value; }
        }

        public HttpContentType ContentType
        {
            get { return contentType; }
            set { contentType = value; }
        }

        public string Body
        {
            get { return body; }
            set { body = value; }
        }

        public override bool IsConfigurated => Uri.IsWellFormedUriString(url, UriKind.Absolute);
        public override bool IsChannelIndependent => true;
        public override string Description => string.Format("{0} {1}", method.ToString().ToUpperInvariant(), url);

        public override void Run(CoreEvent chEvent)
        {
            using (var client = new HttpClient())
            using (var request = new HttpRequestMessage(new HttpMethod(method.ToString().ToUpperInvariant()), url))
            {
                if (contentType != HttpContentType.None)
                    request.Content = new StringContent(body ?? string.Empty, Encoding.UTF8, GetMediaType(contentType));

                using (var response = client.SendAsync(request).Result)
                {
                    if (!response.IsSuccessStatusCode)
                        LogHost.LogErrorMessage(string.Format("HttpRequestAction: {0} answered {1}", url, (int)response.StatusCode));
                }
            }

            RaiseGenerateEvent(new HttpRequestEvent(), false);
        }

        /// <summary>
        /// The MIME type is the enum value's Description.
        /// </summary>
        private static string GetMediaType(HttpContentType type)
        {
            var field = typeof(HttpContentType).GetField(type.ToString());
            var description = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return description.Description;
        }
    }
}
