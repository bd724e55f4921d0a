/*
 * Runs the engine end to end in three steps. It saves a factor and reads it back to build the
 * trade parameters. It then starts a strategy backtest and blocks the main thread on an event
 * until the final result arrives. Finally it prints the list returned by GetBackTestListInfo. The
 * exit code is 1 if saving fails, the start returns null or the backtest does not finish within
 * two minutes; otherwise it follows the history call's ErrorNo.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Bribebex.Engine.AIRobot;

namespace Bribebex.EngineExample
{
    /// <summary>
    /// 引擎的例子：保存因子，以因子的委托规则做一次策略回测直到结束，再列出历史回测。
    /// 先启动策略服务器（替身）：dotnet run --project stubs/StrategyServer -- --urls http://127.0.0.1:5080
    /// 再运行：dotnet run --project examples/EngineExample -- &lt;用户编号&gt;
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Without an argument the user "demo" is used.
            AIRobotStatic.USER_ID = args.Length > 0 ? args[0] : "demo";
            Console.WriteLine("策略服务器 {0}，用户 {1}", AIRobotStatic.DoMain, AIRobotStatic.USER_ID);

            // 1. 保存因子：选股条件、行业趋势过滤和委托规则
            StrategyFactorDetailInfo factor = new StrategyFactorDetailInfo { factor_name = "低市盈率持有三天" };
            factor.strategy.pe_times_high = 30;
            factor.risk.indus_ma20_up = 1;
            factor.entrust.buy_price_refer = PriceRefer.close;
            factor.entrust.capital_use_ratio = 0.8m;
            factor.entrust.hold_days = 3;
            AIRobotApiResult<StrategyFactorIdInfo> saved = AIRobotStatic.Api.SaveFactorInfo(factor);
            Console.WriteLine("保存因子：errorno {0}，{1}，factor_id {2}", saved.ErrorNo, saved.ErrorInfo, saved.Result == null ? null : saved.Result.factor_id);
            if (saved.ErrorNo != 0)
            {
                return 1;
            }

            // 2. 策略回测：交易参数取自服务器上保存的因子
            StrategyEntrustDetailInfo entrust = AIRobotStatic.Api.QueryStrategyFactor(saved.Result.factor_id).Result.entrust;
            // Values are sent as strings produced by ToString with the current culture. For
            // example capital_use_ratio 0.8m becomes "0.8" under a culture that uses a dot, and
            // hold_days 3 becomes "3".
            List<TradeFactorKeyValue> tradeParam = new List<TradeFactorKeyValue>
            {
                new TradeFactorKeyValue { Key = "capital_use_ratio", Value = entrust.capital_use_ratio.ToString() },
                new TradeFactorKeyValue { Key = "hold_days", Value = entrust.hold_days.ToString() }
            };
            // Dates are yyyyMMdd strings and the start balance is a string too; testType "--" is
            // passed as it stands.
            BackTestInfo info = new BackTestInfo { testType = "--", start_date = "20240102", end_date = "20240110", frequency = "1d", start_balance = "100000" };
            using (ManualResetEventSlim ended = new ManualResetEventSlim())
            using (AIRobotBackTestEngine engine = new AIRobotBackTestEngine())
            {
                engine.MessageEvent += (s, e) => Console.WriteLine("[{0}] 消息：{1}", e.Time, e.Content);
                engine.NormalLogEvent += (s, e) => Console.Write("[{0}] 日志：\n{1}", e.Time, e.Content);
                engine.ErrorLogEvent += (s, e) => Console.Write("[{0}] 错误日志：\n{1}", e.Time, e.Content);
                // The events may be raised while Main is blocked in Wait below. Only the final
                // result sets ended, so the intermediate ones just print progress.
                engine.ResultEvent += (s, e) =>
                {
                    if (!e.IsEnd)
                    {
                        // For example, after two earlier days and one new day this prints 新增 1 and
                        // 累计 3.
                        Console.WriteLine("结果：新增 {0} 天，累计 {1} 天", e.AddDetails.Count, e.Details.Count);
                        return;
                    }
                    Console.WriteLine("回测结束，共 {0} 天：", e.Details.Count);
                    foreach (BackTestDetailInfo day in e.Details)
                    {
                        // P2 prints a fraction as a percentage with two decimals, right-aligned to
                        // nine characters: 0.0123 shows as about 1.23%.
                        Console.WriteLine("  {0:yyyy-MM-dd} 收益率 {1,9:P2} 基准 {2,9:P2} 现金 {3,10} 成交 {4}", day.publish_time, day.algorithm_period_return, day.benchmark_period_return, day.ending_cash, day.number_of_transactions);
                    }
                    ended.Set();
                };
                Console.WriteLine("开始策略回测 {0} 至 {1}（第一次查询结果在 20 秒后）", info.start_date, info.end_date);
                AIRobotApiResult<BackTestIdInfo> started = engine.StartBacktest(info, BackTestType.StrategyBackTest, tradeParam);
                // A null start ends the run here. The using blocks still dispose the engine and
                // the event.
                if (started == null)
                {
                    return 1;
                }
                Console.WriteLine("回测编号 {0}", started.Result.backtest_id);
                // Wait returns false when two minutes pass without the final result; the engine is
                // then disposed as the using block exits.
                if (!ended.Wait(TimeSpan.FromMinutes(2)))
                {
                    Console.WriteLine("两分钟内回测没有结束");
                    return 1;
                }
            }

            // 3. 历史回测
            AIRobotApiResult<HisBackTestListInfo> history = AIRobotStatic.Api.GetBackTestListInfo(1);
            Console.WriteLine("历史回测：errorno {0}，{1}，共 {2} 条", history.ErrorNo, history.ErrorInfo, history.Result == null ? 0 : history.Result.total_bars);
            if (history.Result != null)
            {
                foreach (HisBackTestInfo run in history.Result.backtest_list)
                {
                    // P0 shows progress as a whole percentage, so 0.5 prints as 50%.
                    Console.WriteLine("  {0} {1} {2} 至 {3} 收益率 {4:P2} 进度 {5:P0}", run.backtest_id, run.name, run.startTime, run.endTime, run.algorithm_period_return, run.speed_of_progress);
                }
            }
            return history.ErrorNo == 0 ? 0 : 1;
        }
    }
}
