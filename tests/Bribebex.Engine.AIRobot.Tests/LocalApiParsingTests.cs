/*
 * Checks how AIRobotLocalApi turns HTTP replies into AIRobotApiResult values and what requests it
 * sends, using ReplyListener, a scripted loopback HTTP server. Each test queues replies that are
 * served in order, makes API calls, and then inspects the returned codes or the recorded requests.
 * A background thread in ReplyListener serves requests while the test thread queues replies and
 * reads Requests, so both collections are shared under locks. The test class points
 * AIRobotStatic.DoMain at the listener and restores DoMain and IsQueryServer afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Bribebex.Engine.AIRobot;
using Xunit;

namespace Bribebex.Engine.AIRobot.Tests
{
    /// <summary>
    /// 回环地址上的小型应答器：按顺序返回设定的应答，并记录收到的请求
    /// </summary>
    public sealed class ReplyListener : IDisposable
    {
        /// <summary>
        /// Every response from this listener sets cookie session=s1, which lets the request-order
        /// test check that the second call sends the session cookie back.
        /// </summary>
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Pairs of status code and body, dequeued one per incoming request in the order Reply
        /// added them.
        /// </summary>
        private readonly Queue<KeyValuePair<int, string>> replies = new Queue<KeyValuePair<int, string>>();
        /// <summary>
        /// Each entry records the method, path with query, body and Cookie header, for example "GET
        /// /x?a=1  cookie=session=s1" for a GET with an empty body.
        /// </summary>
        public readonly List<string> Requests = new List<string>();
        public readonly string Address;

        public ReplyListener()
        {
            // The listener is bound to a port that FreePort found unused on loopback.
            Address = "http://127.0.0.1:" + FreePort();
            listener.Prefixes.Add(Address + "/");
            listener.Start();
            // A background thread, so a listener that is still blocked in GetContext does not keep
            // the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static int FreePort()
        {
            // Binding to port 0 makes the OS choose an unused port; the port is read back and the
            // socket closed, so callers get a port with nothing listening on it.
            TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            return port;
        }

        public void Reply(int status, string body)
        {
            lock (replies)
            {
                replies.Enqueue(new KeyValuePair<int, string>(status, body));
            }
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // GetContext throws once Dispose closes the listener; the catch ends the
                    // serving thread.
                    context = listener.GetContext();
                }
                catch
                {
                    return;
                }
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                lock (Requests)
                {
                    Requests.Add(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " " + body + " cookie=" + context.Request.Headers["Cookie"]);
                }
                KeyValuePair<int, string> reply;
                lock (replies)
                {
                    // With no queued reply, the request gets 404 and an empty body.
                    reply = replies.Count > 0 ? replies.Dequeue() : new KeyValuePair<int, string>(404, "");
                }
                context.Response.StatusCode = reply.Key;
                context.Response.AppendHeader("Set-Cookie", "session=s1; Path=/");
                byte[] bytes = Encoding.UTF8.GetBytes(reply.Value);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    public class LocalApiParsingTests : IDisposable
    {
        private readonly ReplyListener server = new ReplyListener();
        private readonly string oldDomain = AIRobotStatic.DoMain;
        private readonly bool oldQueryServer = AIRobotStatic.IsQueryServer;

        public LocalApiParsingTests()
        {
            AIRobotStatic.DoMain = server.Address;
            AIRobotStatic.USER_ID = "u1";
        }

        public void Dispose()
        {
            // Restores the global address and query-server flag so that later tests in the process
            // do not call this listener's closed port.
            AIRobotStatic.DoMain = oldDomain;
            AIRobotStatic.IsQueryServer = oldQueryServer;
            server.Dispose();
        }

        [Fact]
        public void EnvelopeRepliesAreParsedOrTurnedIntoErrors()
        {
            server.Reply(200, "{\"errorno\":0,\"info\":\"ok\",\"data\":{\"factor_id\":\"42\"}}");
            var ok = AIRobotStatic.Api.QueryStrategyFactor("42");
            Assert.Equal(0, ok.ErrorNo);
            Assert.Equal("42", ok.Result.factor_id);

            // A 500 status is expected to give ERROR_PARSE_EXCEPTION, with the status in the error
            // text, even though the body is a valid envelope.
            server.Reply(500, "{\"errorno\":0,\"info\":\"ok\",\"data\":{}}");
            var status = AIRobotStatic.Api.QueryStrategyFactor("42");
            Assert.Equal(AIRobotLocalApi.ERROR_PARSE_EXCEPTION, status.ErrorNo);
            Assert.Contains("500", status.ErrorInfo);

            server.Reply(200, "");
            Assert.Equal(AIRobotLocalApi.ERROR_PARSE_EXCEPTION, AIRobotStatic.Api.QueryStrategyFactor("42").ErrorNo);

            // A negative errorno is passed through with its info, and Result stays null because
            // data is not an object.
            server.Reply(200, "{\"errorno\":-7,\"info\":\"refused\",\"data\":\"not an object\"}");
            var negative = AIRobotStatic.Api.QueryStrategyFactor("42");
            Assert.Equal(-7, negative.ErrorNo);
            Assert.Equal("refused", negative.ErrorInfo);
            Assert.Null(negative.Result);

            // A success envelope whose data is the string "暂无数据" is expected to turn into -1 with
            // no result for the back-test list.
            server.Reply(200, "{\"errorno\":0,\"info\":\"ok\",\"data\":\"暂无数据\"}");
            var none = AIRobotStatic.Api.GetBackTestListInfo(1);
            Assert.Equal(-1, none.ErrorNo);
            Assert.Null(none.Result);

            server.Reply(200, "<html>not json</html>");
            Assert.Equal(AIRobotLocalApi.ERROR_PARSE_EXCEPTION, AIRobotStatic.Api.QueryStrategyFactor("42").ErrorNo);

            // A call without result data still needs errorno: a reply without it gives
            // ERROR_PARSE_EXCEPTION, while errorno 3 is passed through unchanged.
            server.Reply(200, "{\"info\":\"no errorno\"}");
            Assert.Equal(AIRobotLocalApi.ERROR_PARSE_EXCEPTION, AIRobotStatic.Api.StrategyTradeStop("t1").ErrorNo);

            server.Reply(200, "{\"errorno\":3,\"info\":\"busy\"}");
            Assert.Equal(3, AIRobotStatic.Api.StrategyTradeStop("t1").ErrorNo);
        }

        [Fact]
        public void CustomParsersIgnoreErrorNoAndReadData()
        {
            AIRobotStatic.IsQueryServer = true;
            // The custom-strategy list, the custom delete and the fund query are expected to
            // ignore errorno and judge success only from data.
            server.Reply(200, "{\"errorno\":9,\"data\":[{\"id\":\"c1\",\"name\":\"mine\"}]}");
            var list = AIRobotStatic.Api.CustomStrategyInfoQry();
            Assert.Equal(0, list.ErrorNo);
            Assert.Equal("mine", list.Result.AttackReferStockList[0].name);

            // For DelCustomStrategyInfo, data 1 means success (0) and data 0 means failure (-1).
            server.Reply(200, "{\"errorno\":0,\"data\":1}");
            Assert.Equal(0, AIRobotStatic.Api.DelCustomStrategyInfo("c1").ErrorNo);
            server.Reply(200, "{\"errorno\":0,\"data\":0}");
            Assert.Equal(-1, AIRobotStatic.Api.DelCustomStrategyInfo("c1").ErrorNo);

            server.Reply(200, "{\"errorno\":5,\"data\":{\"cash\":10.5,\"total_value\":20}}");
            var fund = AIRobotStatic.Api.StrategyTradeFundInfoQry("t1", "20260101");
            Assert.Equal(0, fund.ErrorNo);
            Assert.Equal(10.5m, fund.Result.cash);
            // An empty body is still a parse error for the custom-parsed fund query.
            server.Reply(200, "");
            Assert.Equal(AIRobotLocalApi.ERROR_PARSE_EXCEPTION, AIRobotStatic.Api.StrategyTradeFundInfoQry("t1", "20260101").ErrorNo);
        }

        [Fact]
        public void RequestsCarryTheirParametersInOrderAndShareOneSession()
        {
            server.Reply(200, "{\"errorno\":0,\"info\":\"ok\"}");
            // The space in "t 1" is form-encoded as "+" in the POST body.
            AIRobotStatic.Api.StrategyTradeStop("t 1");
            AIRobotStatic.IsQueryServer = false;
            server.Reply(200, "{\"errorno\":0,\"data\":{}}");
            AIRobotStatic.Api.QueryStrategyTradeResult("t2", 3);

            // The first request goes out before any Set-Cookie, so its cookie part is empty.
            Assert.StartsWith("POST " + AIRobotStatic.StrategyTradeStopResource + " userid=u1&trade_id=t+1 cookie=", server.Requests[0]);
            // With IsQueryServer false, QueryStrategyTradeResult is expected to send a GET with
            // the parameters in the query string, so the body is empty (two spaces before cookie),
            // and the cookie set by the first reply is sent back.
            Assert.Equal("GET " + AIRobotStatic.StrategyTradeResultResource + "?userid=u1&trade_id=t2&trade_id=t2&position=3  cookie=session=s1", server.Requests[1]);
        }

        [Fact]
        public void ServerThatIsDownGivesParseException()
        {
            // A free port with nothing listening stands for a server that is down; each reply
            // style (plain, result-only, custom-parsed) must report ERROR_PARSE_EXCEPTION.
            AIRobotStatic.DoMain = "http://127.0.0.1:" + ReplyListener.FreePort();
            Assert.Equal(AIRobotLocalApi.ERROR_PARSE_EXCEPTION, AIRobotStatic.Api.QueryStrategyFactor("1").ErrorNo);
            Assert.Equal(AIRobotLocalApi.ERROR_PARSE_EXCEPTION, AIRobotStatic.Api.StrategyTradeStop("1").ErrorNo);
            Assert.Equal(AIRobotLocalApi.ERROR_PARSE_EXCEPTION, AIRobotStatic.Api.StrategyTradeFundInfoQry("1", "0").ErrorNo);
        }
    }
}
