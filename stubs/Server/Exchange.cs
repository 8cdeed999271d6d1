// Stand-in for the web frameworks behind the vendor's servers and the panels: one request as the
// handlers read it (path, query, form or JSON body, headers) and the reply they send.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    internal class Exchange
    {
        public readonly HttpListenerContext context;
        public readonly string method;
        /// <summary>The decoded path with repeated slashes collapsed, e.g. "/panel/eu/player_api.php".</summary>
        public readonly string path;
        public readonly NameValueCollection query;
        public readonly NameValueCollection form;
        public readonly JObject json;
        public readonly string body;

        public Exchange(HttpListenerContext context)
        {
            this.context = context;
            method = context.Request.HttpMethod.ToUpperInvariant();
            string rawPath = context.Request.Url.AbsolutePath;
            while (rawPath.Contains("//"))
            {
                rawPath = rawPath.Replace("//", "/");
            }
            path = Uri.UnescapeDataString(rawPath);
            query = HttpUtility.ParseQueryString(context.Request.Url.Query);
            form = new NameValueCollection();

            if (context.Request.HasEntityBody)
            {
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
            }
            else
            {
                body = "";
            }

            string contentType = context.Request.ContentType ?? "";
            string trimmed = body.TrimStart();
            if (trimmed.StartsWith("{"))
            {
                try
                {
                    json = JObject.Parse(body);
                }
                catch (JsonException)
                {
                    json = null;
                }
            }
            else if (body.Length > 0 && (contentType.Contains("x-www-form-urlencoded") || body.Contains("=")))
            {
                form = HttpUtility.ParseQueryString(body);
            }
        }

        public string remoteIp
        {
            get { return context.Request.RemoteEndPoint.Address.ToString(); }
        }

        /// <summary>A field from the form, then the JSON body, then the query string; null when absent.</summary>
        public string Param(string name)
        {
            string value = form[name];
            if (value != null)
            {
                return value;
            }
            JToken token = json?[name];
            if (token != null && token.Type != JTokenType.Null)
            {
                return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
            }
            return query[name];
        }

        public string Header(string name)
        {
            return context.Request.Headers[name];
        }

        /// <summary>The token of an "Authorization: Bearer ..." header, or null.</summary>
        public string BearerToken()
        {
            string header = Header("Authorization");
            if (string.IsNullOrEmpty(header) || !header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            string token = header.Substring(7).Trim();
            return token.Length == 0 ? null : token;
        }

        /// <summary>302 to the same URL with the file extension of the path changed, e.g. "101.ts" to "101.wav".</summary>
        public void RedirectToExtension(string extension)
        {
            Uri url = context.Request.Url;
            string path = url.AbsolutePath;
            int dot = path.LastIndexOf('.');
            if (dot > path.LastIndexOf('/'))
            {
                path = path.Substring(0, dot);
            }
            context.Response.Redirect(url.GetLeftPart(UriPartial.Authority) + path + "." + extension + url.Query);
            context.Response.ContentLength64 = 0;
            context.Response.OutputStream.Close();
        }

        public void Json(int status, JToken value)
        {
            Text(status, value.ToString(Formatting.None), "application/json; charset=utf-8");
        }

        /// <summary>A Laravel-style reply: {"success":..., "message":...}.</summary>
        public void Message(int status, string message)
        {
            Json(status, new JObject { ["success"] = status < 400, ["message"] = message });
        }

        public void Text(int status, string text, string contentType = "text/plain; charset=utf-8")
        {
            Bytes(status, Encoding.UTF8.GetBytes(text), contentType);
        }

        public void Bytes(int status, byte[] data, string contentType)
        {
            HttpListenerResponse response = context.Response;
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = data.Length;
            if (method != "HEAD")
            {
                response.OutputStream.Write(data, 0, data.Length);
            }
            response.OutputStream.Close();
        }
    }
}
