// Stand-in of the remote strategy server: in-memory, loopback only, not the real server.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Bribebex.StrategyServer
{
    /// <summary>
    /// 策略服务器替身的入口：dotnet run -- --urls http://127.0.0.1:5080（默认即此地址，只允许回环地址）
    /// </summary>
    public static class Program
    {
        public const string DefaultUrls = "http://127.0.0.1:5080";

        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>
        /// 建立服务（未启动）：AIRobotStatic 的每个资源地址都以 GET 和 POST 提供
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            string urls = builder.Configuration["urls"];
            if (string.IsNullOrEmpty(urls))
            {
                urls = DefaultUrls;
            }
            foreach (string url in urls.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                string host = new Uri(url.Replace("*", "any").Replace("+", "any")).Host;
                if (host != "127.0.0.1" && host != "localhost" && host != "[::1]")
                {
                    throw new ArgumentException("替身服务只监听回环地址：" + url);
                }
            }
            builder.WebHost.UseUrls(urls);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);

            WebApplication app = builder.Build();
            StrategyService service = new StrategyService();
            foreach (KeyValuePair<string, Func<Call, string>> route in service.Routes())
            {
                Func<Call, string> handler = route.Value;
                app.MapMethods(route.Key, new[] { "GET", "POST" }, async (HttpContext context) =>
                {
                    Call call = await Call.ReadAsync(context.Request);
                    return Results.Text(service.Handle(call, handler), "application/json; charset=utf-8");
                });
            }
            return app;
        }
    }

    /// <summary>
    /// 一次请求的参数（查询串和表单，重复的键以最后一个值为准）及其用户数据
    /// </summary>
    public class Call
    {
        public readonly List<KeyValuePair<string, string>> Pairs = new List<KeyValuePair<string, string>>();

        public UserData User;

        public string this[string key]
        {
            get
            {
                return this.Pairs.LastOrDefault(p => p.Key == key).Value;
            }
        }

        public static async Task<Call> ReadAsync(HttpRequest request)
        {
            Call call = new Call();
            foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> pair in request.Query)
            {
                call.Add(pair.Key, pair.Value);
            }
            if (request.HasFormContentType)
            {
                IFormCollection form = await request.ReadFormAsync();
                foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> pair in form)
                {
                    call.Add(pair.Key, pair.Value);
                }
            }
            return call;
        }

        private void Add(string key, IEnumerable<string> values)
        {
            foreach (string value in values)
            {
                this.Pairs.Add(new KeyValuePair<string, string>(key, value));
            }
        }

        /// <summary>
        /// 数值参数（不变区域格式），缺少或不是数值时取 fallback
        /// </summary>
        public decimal Number(string key, decimal fallback)
        {
            decimal value;
            return decimal.TryParse(this[key], NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : fallback;
        }

        /// <summary>
        /// 把同名参数写入对象的公共字段（字符串、数值、枚举；不能转换的值跳过）
        /// </summary>
        public T Bind<T>(T target)
        {
            foreach (System.Reflection.FieldInfo field in typeof(T).GetFields())
            {
                string text = this[field.Name];
                decimal number;
                if (text == null)
                {
                    continue;
                }
                if (field.FieldType == typeof(string))
                {
                    field.SetValue(target, text);
                }
                else if (decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    if (field.FieldType == typeof(decimal))
                    {
                        field.SetValue(target, number);
                    }
                    else if (field.FieldType == typeof(int))
                    {
                        field.SetValue(target, (int)number);
                    }
                    else if (field.FieldType.IsEnum)
                    {
                        field.SetValue(target, Enum.ToObject(field.FieldType, (int)number));
                    }
                }
            }
            return target;
        }

        /// <summary>
        /// 日期参数：yyyyMMdd 或 yyyy-MM-dd
        /// </summary>
        public static bool TryDate(string text, out DateTime date)
        {
            return DateTime.TryParseExact(text, new[] { "yyyyMMdd", "yyyy-MM-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
        }
    }

    /// <summary>
    /// 应答信封 {"errorno","info","data"}
    /// </summary>
    public static class Reply
    {
        /// <summary>
        /// 查询没有数据时服务器在 data 中放的文字
        /// </summary>
        public const string NoData = "暂无数据";

        public static string Ok(object data)
        {
            return Code(0, "成功", data ?? NoData);
        }

        public static string Done(string info = "成功")
        {
            return JsonConvert.SerializeObject(new { errorno = 0, info = info });
        }

        /// <summary>
        /// 拒绝：负的错误号，没有 data（自定义解析的客户端方法因此得到解析失败）
        /// </summary>
        public static string Fail(string info)
        {
            return JsonConvert.SerializeObject(new { errorno = -1, info = info });
        }

        public static string Code(int errorNo, string info, object data)
        {
            return JsonConvert.SerializeObject(new { errorno = errorNo, info = info, data = data });
        }

        /// <summary>
        /// 列表应答：空列表时 data 为“暂无数据”
        /// </summary>
        public static string List<T>(ICollection<T> rows, object data)
        {
            return Ok(rows.Count == 0 ? null : data);
        }
    }
}
