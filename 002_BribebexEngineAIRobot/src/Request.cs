/*
 * Wraps one blocking HTTP call to the strategy server. The caller sets Domain, Resource, Method
 * and optionally TimeOut and CookieContainer, adds parameters, then calls GetResponse. For GET,
 * the parameters go into the query string; for POST, they go in a form-encoded body. Each call
 * creates and disposes its own HttpClient, and any failure to get a reply comes back as null.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;

namespace Bribebex.Engine.AIRobot
{
    /// <summary>
    /// 请求方式
    /// </summary>
    public enum Method
    {
        GET,
        POST
    }

    /// <summary>
    /// 策略服务器请求：Domain + Resource 为请求地址，参数按添加顺序发送（允许重复的键）
    /// </summary>
    public class Request
    {
        /// <summary>
        /// 未设置 TimeOut 时的默认超时（毫秒）
        /// </summary>
        public const int DEFAULT_TIMEOUT = 30 * 1000;

        private List<KeyValuePair<string, string>> _Parameters = new List<KeyValuePair<string, string>>();

        public string Domain { get; set; }

        public string Resource { get; set; }

        public Method Method { get; set; }

        /// <summary>
        /// 超时（毫秒），小于等于0时取默认值
        /// </summary>
        public int TimeOut { get; set; }

        /// <summary>
        /// 共享的 Cookie，使所有请求处于同一个服务器会话中
        /// </summary>
        public CookieContainer CookieContainer { get; set; }

        /// <summary>
        /// 添加请求参数，重复的键按顺序保留
        /// </summary>
        public void AddParameters(string key, string value)
        {
            // A null value is stored as an empty string, so neither query encoding nor form
            // encoding ever receives a null value.
            this._Parameters.Add(new KeyValuePair<string, string>(key, value ?? string.Empty));
        }

        /// <summary>
        /// 发送请求；服务器有应答时返回其状态码和内容（含4xx/5xx），无法得到应答时返回null
        /// </summary>
        public Response GetResponse()
        {
            try
            {
                HttpClientHandler handler = new HttpClientHandler();
                // Without a shared container, a new one is used for this call only. Cookies from
                // the reply are then lost once the call ends.
                handler.CookieContainer = this.CookieContainer ?? new CookieContainer();
                using (HttpClient client = new HttpClient(handler))
                {
                    // For example, TimeOut 0 or -5 gives 30000 ms, and TimeOut 5000 gives 5 s.
                    // When the timeout expires, an exception is thrown, which the catch below
                    // turns into null.
                    client.Timeout = TimeSpan.FromMilliseconds(this.TimeOut > 0 ? this.TimeOut : DEFAULT_TIMEOUT);
                    string url = (this.Domain ?? string.Empty) + this.Resource;
                    HttpResponseMessage message;
                    if (this.Method == Method.GET)
                    {
                        string query = this.GetQueryString();
                        if (query.Length > 0)
                        {
                            // For example, a Resource of "/trade/log?x=1" with parameter a=1
                            // becomes "/trade/log?x=1&a=1", while "/trade/log" becomes
                            // "/trade/log?a=1".
                            url += (url.Contains("?") ? "&" : "?") + query;
                        }
                        // .Result blocks the calling thread until the reply arrives or the timeout
                        // expires. A failure here surfaces as an AggregateException, which the
                        // catch turns into null.
                        message = client.GetAsync(url).Result;
                    }
                    else
                    {
                        message = client.PostAsync(url, new FormUrlEncodedContent(this._Parameters)).Result;
                    }
                    Response response = new Response();
                    response.Status = message.StatusCode;
                    // The body is read whatever the status code is, so callers get the server's
                    // error text along with a 4xx or 5xx status.
                    response.Content = message.Content.ReadAsStringAsync().Result;
                    return response;
                }
            }
            catch
            {
                return null;
            }
        }

        private string GetQueryString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in this._Parameters)
            {
                if (sb.Length > 0)
                {
                    sb.Append('&');
                }
                // Both key and value are escaped. For example, key "name" with value "a b&c"
                // becomes "name=a%20b%26c", so spaces and '&' in values cannot break the query.
                sb.Append(Uri.EscapeDataString(pair.Key)).Append('=').Append(Uri.EscapeDataString(pair.Value));
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// 策略服务器应答
    /// </summary>
    public class Response
    {
        public HttpStatusCode Status { get; set; }

        public string Content { get; set; }
    }
}
