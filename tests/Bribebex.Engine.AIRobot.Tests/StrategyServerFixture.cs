using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Bribebex.Engine.AIRobot;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace Bribebex.Engine.AIRobot.Tests
{
    /// <summary>
    /// 在空闲的回环端口上启动一次策略服务器替身（进程内），整个集合共用
    /// </summary>
    public sealed class StrategyServerFixture : IDisposable
    {
        private readonly WebApplication server;

        public readonly string Address;

        public StrategyServerFixture()
        {
            // Port 0 in --urls lets the OS pick a port, and the Warning log level keeps request
            // logging out of test output.
            this.server = Bribebex.StrategyServer.Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
            // Started synchronously so that the bound URL is known before any test runs.
            this.server.StartAsync().GetAwaiter().GetResult();
            // After start, Urls holds the actual bound address, with the chosen port in place of
            // 0.
            this.Address = this.server.Urls.First();
        }

        public void Dispose()
        {
            this.server.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)this.server).Dispose();
        }
    }

    /// <summary>
    /// AIRobotStatic 是全局静态的（DoMain、USER_ID），用到替身的测试都在这一个集合里依次运行
    /// </summary>
    [CollectionDefinition(Name)]
    public class StrategyServerCollection : ICollectionFixture<StrategyServerFixture>
    {
        /// <summary>
        /// The collection name that test classes use in [Collection] to share this fixture.
        /// </summary>
        public const string Name = "StrategyServer";
    }

    /// <summary>
    /// 每个测试：DoMain 指向替身，新的用户（数据互不相干），结束时恢复全局设置
    /// </summary>
    public abstract class StrategyServerTestBase : IDisposable
    {
        protected readonly StrategyServerFixture Server;
        private readonly string oldDomain = AIRobotStatic.DoMain;
        private readonly bool oldQueryServer = AIRobotStatic.IsQueryServer;

        protected StrategyServerTestBase(StrategyServerFixture server)
        {
            this.Server = server;
            AIRobotStatic.DoMain = server.Address;
            AIRobotStatic.USER_ID = "user-" + Guid.NewGuid().ToString("N");
            // Every test starts from the PT account type; tests that switch to UFX are reset here
            // and in Dispose.
            AIRobotStatic.accountType = AIRobotStatic.AccountType.AccountType_PT;
        }

        public virtual void Dispose()
        {
            AIRobotStatic.DoMain = this.oldDomain;
            AIRobotStatic.IsQueryServer = this.oldQueryServer;
            AIRobotStatic.accountType = AIRobotStatic.AccountType.AccountType_PT;
        }

        /// <summary>
        /// 没有服务在听的回环地址（服务器不在）
        /// </summary>
        protected static string DeadAddress()
        {
            // Binds port 0, reads the port the OS assigned and releases it, so the address has no
            // listener behind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + port;
        }

        /// <summary>
        /// 日线回测参数（日期 yyyyMMdd，与组件发送的一样）
        /// </summary>
        protected static BackTestInfo Info(string start, string end, string balance, string factorId = null)
        {
            // A daily ("1d") run with test type "--"; factorId stays null for strategy runs.
            return new BackTestInfo { testType = "--", start_date = start, end_date = end, frequency = "1d", start_balance = balance, factor_id = factorId };
        }

        /// <summary>
        /// 保存一个因子：委托规则的资金使用比例和持有天数，及其模型
        /// </summary>
        protected static string SaveFactor(string name, decimal capitalUseRatio, decimal holdDays, params string[] modelIds)
        {
            StrategyFactorDetailInfo factor = new StrategyFactorDetailInfo { factor_name = name };
            factor.model_id_list.AddRange(modelIds);
            factor.strategy.pe_times_high = 30;
            factor.risk.indus_ma5_up = 1;
            factor.entrust.buy_price_refer = PriceRefer.close;
            factor.entrust.capital_use_ratio = capitalUseRatio;
            factor.entrust.hold_days = holdDays;
            // Calls go through AIRobotStatic.Api, so the factor belongs to the USER_ID the
            // constructor set for the current test.
            AIRobotApiResult<StrategyFactorIdInfo> saved = AIRobotStatic.Api.SaveFactorInfo(factor);
            Assert.Equal(0, saved.ErrorNo);
            return saved.Result.factor_id;
        }

        /// <summary>
        /// 不经回测引擎，直接检查并启动一次策略回测（成为历史回测）
        /// </summary>
        protected static string StartHistoryRun(BackTestInfo info, List<TradeFactorKeyValue> tradeParam = null)
        {
            // Check first: it supplies the backtest_id that the start call must be given, and it
            // is also the value returned. The start call's own result is not checked.
            AIRobotApiResult<BackTestIdInfo> check = AIRobotStatic.Api.StrategyBackTestCheck(info);
            Assert.Equal(0, check.ErrorNo);
            AIRobotStatic.Api.StrategyBackTestStart(info, check.Result.backtest_id, tradeParam);
            return check.Result.backtest_id;
        }
    }
}
