/*
 * Tests that drive AIRobotBackTestEngine against the strategy server fixture and check the ordered
 * events each engine raises. EngineRecorder subscribes to the engine's events, turns each one into
 * a short string under a lock, and sets a one-shot signal when a run ends; WaitEnd blocks on that
 * signal and then returns a copy of the events. The tests share the static AIRobotStatic.Api and
 * AIRobotStatic.DoMain, and one test points DoMain at a dead address and then back at the fixture.
 * Because the engine's timers are real, the tests wait with Thread.Sleep or WaitEnd timeouts and
 * often filter out the "log" entries, whose count varies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Bribebex.Engine.AIRobot;
using Xunit;

namespace Bribebex.Engine.AIRobot.Tests
{
    /// <summary>
    /// 记下一个回测引擎的事件（按发生顺序），回测结束（IsEnd 或选股结果）时发出信号
    /// </summary>
    public sealed class EngineRecorder : IDisposable
    {
        /// <summary>
        /// Each recorder owns its engine, and Dispose disposes it.
        /// </summary>
        public readonly AIRobotBackTestEngine Engine = new AIRobotBackTestEngine();
        public readonly List<string> Events = new List<string>();
        public readonly List<AIRobotResultMessage> Results = new List<AIRobotResultMessage>();
        /// <summary>
        /// The signal is never reset, so after the first end, WaitEnd returns at once even if a
        /// later run on the same engine has not finished.
        /// </summary>
        private readonly ManualResetEventSlim ended = new ManualResetEventSlim();

        public EngineRecorder()
        {
            // Handlers can run on engine timer threads, so every write goes through Add, which
            // takes the lock on Events.
            this.Engine.MessageEvent += (s, e) => this.Add("message:" + e.Content);
            this.Engine.NormalLogEvent += (s, e) => this.Add("log");
            this.Engine.ErrorLogEvent += (s, e) => this.Add("error:" + e.Content);
            // A stock-choose event also ends the wait, because a stock-choose run like the one in
            // the first test raises only this event and no IsEnd result.
            this.Engine.StockChooseEvent += (s, e) => this.Add("choose:" + e.ResultType + ":" + e.ResultNo + ":" + e.ResultInfo, true);
            this.Engine.ResultEvent += (s, e) =>
            {
                // Results shares the Events lock so tests can read both under the same guard.
                lock (this.Events)
                {
                    this.Results.Add(e);
                }
                // An end result records the total count of Details, while other results record the
                // count of AddDetails, which are the rows new in that query.
                this.Add(e.IsEnd ? "end:" + e.Details.Count : "result:" + e.AddDetails.Count, e.IsEnd);
            };
        }

        private void Add(string text, bool end = false)
        {
            lock (this.Events)
            {
                this.Events.Add(text);
            }
            if (end)
            {
                this.ended.Set();
            }
        }

        public string[] WaitEnd(int seconds)
        {
            // On timeout, the assertion message lists the events seen so far.
            Assert.True(this.ended.Wait(TimeSpan.FromSeconds(seconds)), "回测没有结束：" + string.Join(" | ", this.Snapshot()));
            return this.Snapshot();
        }

        public string[] Snapshot()
        {
            lock (this.Events)
            {
                return this.Events.ToArray();
            }
        }

        public void Dispose()
        {
            this.Engine.Dispose();
        }
    }

    /// <summary>
    /// AIRobotBackTestEngine 的各项工作（计时器是真实的：新回测 20 秒后第一次查询结果，继续处理的 2 秒后，之后每 2 秒）
    /// </summary>
    [Collection(StrategyServerCollection.Name)]
    public class BackTestEngineTests : StrategyServerTestBase
    {
        public BackTestEngineTests(StrategyServerFixture server) : base(server)
        {
        }

        [Fact]
        public void FactorAndStrategyBacktestsAndAStockChooseRunToTheirEnd()
        {
            string factorId = SaveFactor("持有两天", 0.5m, 2);
            using (EngineRecorder factor = new EngineRecorder())
            using (EngineRecorder strategy = new EngineRecorder())
            using (EngineRecorder choose = new EngineRecorder())
            {
                // 三个引擎同时运行：因子 3 个交易日，策略 7 个交易日（每次查询最多 5 条），选股 2 个交易日
                Assert.NotNull(factor.Engine.StartBacktest(Info("20240102", "20240104", "100000", factorId), BackTestType.FactorBackTest));
                Assert.NotNull(strategy.Engine.StartBacktest(Info("20240101", "20240109", "100000"), BackTestType.StrategyBackTest, new List<TradeFactorKeyValue>()));
                Assert.NotNull(choose.Engine.StartBacktest(Info("20240102", "20240103", "100000", factorId), BackTestType.FactorStockChoose));
                // 2024-01-02 to 2024-01-04 gives 3 weekdays, so one query returns all 3 rows
                // before the end.
                Assert.Equal(new[] { "log", "message:策略进度", "result:3", "message:检测到后台报错：回测完成", "end:3" }, factor.WaitEnd(40));
                // 2024-01-01 is a Monday, so the range holds the 1st to the 5th and the 8th and
                // 9th, which is 7 days. The first query returns 5 rows and the next returns 2.
                Assert.Equal(new[] { "log", "message:策略进度", "result:5", "message:策略进度", "result:2", "message:检测到后台报错：回测完成", "end:7" }, strategy.WaitEnd(40));
                Assert.Equal(new[] { "choose:FactorStockChoose:1:后台报错" }, choose.WaitEnd(40));

                // 因子的委托规则：第一天买入（资金的一半，整手），第二天（持有两天）卖出
                List<BackTestDetailInfo> rows = factor.Results.Last().Details;
                BackTestTransactionInfo buy = rows[0].transactions.Single();
                Assert.Equal("buy", buy.business_direction);
                // With 100000 cash, half is 50000. At a price of 10.5 this is floor(50000 / 1050)
                // = 47 lots, or 4700 shares.
                Assert.Equal(Math.Floor(50000m / (buy.business_price * 100)) * 100, buy.business_amount);
                Assert.Equal("sell", rows[1].transactions.Single().business_direction);
                // The stock sold on the second day leaves the third day with no positions.
                Assert.Empty(rows[2].positions);
                Assert.Equal(new[] { 1, 2, 3, 4, 5, 8, 9 }, strategy.Results.Last().Details.Select(d => d.publish_time.Day));
            }
        }

        [Fact]
        public void ASecondStartWhileOneRunsIsRefused()
        {
            using (EngineRecorder recorder = new EngineRecorder())
            {
                Assert.NotNull(recorder.Engine.StartBacktest(Info("20240102", "20240103", "100000"), BackTestType.StrategyBackTest));
                // A total_bars of 1 shows that the refused start created no second backtest on the
                // server.
                Assert.Null(recorder.Engine.StartBacktest(Info("20240104", "20240105", "100000"), BackTestType.StrategyBackTest));

                Assert.Contains("message:已经有一个回测正在处理！", recorder.Snapshot());
                Assert.Equal(1, AIRobotStatic.Api.GetBackTestListInfo(1).Result.total_bars);
            }
        }

        [Fact]
        public void EndBacktestStopsTheRunAtOnceAndOnTheServer()
        {
            using (EngineRecorder recorder = new EngineRecorder())
            {
                string backtestId = recorder.Engine.StartBacktest(Info("20240102", "20240103", "100000"), BackTestType.StrategyBackTest).Result.backtest_id;
                Assert.True(recorder.Engine.EndBacktest(backtestId, BackTestType.StrategyBackTest));

                // EndBacktest raises its end and message events before it returns, so no wait is
                // needed.
                Assert.Equal(new[] { "end:0", "message:回测结果已结束！" }, recorder.Snapshot().Where(e => e != "log"));
                AIRobotApiResult<BackTestListInfo> after = null;
                // The loop polls up to 50 times, 100 ms apart, which is about 5 seconds, until the
                // server reports the run as terminated.
                for (int i = 0; i < 50 && (after == null || after.ErrorInfo != "回测已终止"); i++)
                {
                    Thread.Sleep(100);
                    // 从全部明细之后查询：不取走明细（终止前已取走的明细在终止后仍会返回）
                    after = AIRobotStatic.Api.StrategyBackTestQry(backtestId, "1000");
                }
                Assert.Equal(1, after.ErrorNo);
                Assert.Equal("回测已终止", after.ErrorInfo);
            }
        }

        [Fact]
        public void ContinueBacktestRereadsAHistoryRunAndRidesOutTheServerBeingDown()
        {
            string backtestId = StartHistoryRun(Info("20240102", "20240104", "100000"));
            // With the dead address, every API call fails, as the next three lines show with the
            // parse-failure code and message.
            AIRobotStatic.DoMain = DeadAddress();
            AIRobotApiResult<BackTestListInfo> down = AIRobotStatic.Api.StrategyBackTestQry(backtestId, "0");
            Assert.Equal(AIRobotLocalApi.ERROR_PARSE_EXCEPTION, down.ErrorNo);
            Assert.Equal("服务请求失败:" + AIRobotStatic.StrategyBackTestQryResource, down.ErrorInfo);

            using (EngineRecorder recorder = new EngineRecorder())
            {
                // 第一次查询（2 秒后）时服务器还不在：引擎只是继续轮询
                Assert.True(recorder.Engine.ContinueBacktest(backtestId, BackTestType.StrategyBackTest));
                // 3.5 seconds covers the first query at 2 seconds but not the second one at 4
                // seconds.
                Thread.Sleep(3500);
                Assert.Equal(new[] { "message:开始进行回测任务继续处理！" }, recorder.Snapshot());

                AIRobotStatic.DoMain = this.Server.Address;
                string[] events = recorder.WaitEnd(15);
                Assert.Equal(new[] { "message:开始进行回测任务继续处理！", "message:策略进度", "result:3", "message:检测到后台报错：回测完成", "end:3" }, events.Where(e => e != "log"));
                Assert.Contains("log", events);

                // 之后在同一引擎上开始的新回测按新回测的节奏：20 秒后才第一次查询结果
                Assert.NotNull(recorder.Engine.StartBacktest(Info("20240102", "20240103", "100000"), BackTestType.StrategyBackTest));
                // 5 seconds is well short of the 20-second first query of a new run. WaitEnd can't
                // be used here because the end signal is already set.
                Thread.Sleep(5000);
                Assert.Equal(events.Count(e => e != "log"), recorder.Snapshot().Count(e => e != "log"));
            }
        }

        [Fact]
        public void AFailedRunEndsOnlyOnceItsErrorLogIsThere()
        {
            // 500 元买不到一手：回测失败（errorno 2）；错误日志在第二次报告失败时才写入
            string backtestId = StartHistoryRun(Info("20240102", "20240104", "500"));
            using (EngineRecorder recorder = new EngineRecorder())
            {
                recorder.Engine.ContinueBacktest(backtestId, BackTestType.StrategyBackTest);
                string[] events = recorder.WaitEnd(15).Where(e => e != "log").ToArray();

                string failed = "message:任务失败：资金不足：500 元买不到一手 600000";
                // The six events are the continue message, two failure reports, the stop-polling
                // message, the error log and the end.
                Assert.Equal(6, events.Length);
                Assert.Equal("message:开始进行回测任务继续处理！", events[0]);
                Assert.StartsWith(failed, events[1]);
                Assert.StartsWith(failed, events[2]);
                Assert.Equal("message:停止查询轮询！", events[3]);
                Assert.Matches("^error:.* 回测 " + backtestId + " 失败：资金不足", events[4]);
                Assert.Equal("end:0", events[5]);
            }
        }

        [Fact]
        public void ARejectedCheckStartsNoRun()
        {
            using (EngineRecorder recorder = new EngineRecorder())
            {
                // An end date before the start date is rejected: the start returns null, and the
                // only event is a choose event with result number -1.
                Assert.Null(recorder.Engine.StartBacktest(Info("20240105", "20240102", "100000"), BackTestType.StrategyStockChoose));

                Assert.Equal(new[] { "choose:StrategyStockChoose:-1:回测失败：结束日期早于开始日期" }, recorder.Snapshot());
                // The test expects the list query to return ErrorNo -1 here, which it takes as no
                // run having been stored.
                Assert.Equal(-1, AIRobotStatic.Api.GetBackTestListInfo(1).ErrorNo);
                // The same engine still accepts a valid start, so the rejected check left nothing
                // running that would refuse it.
                Assert.NotNull(recorder.Engine.StartBacktest(Info("20240102", "20240105", "100000"), BackTestType.StrategyStockChoose));
            }
        }
    }
}
