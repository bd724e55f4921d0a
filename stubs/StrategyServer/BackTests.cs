// Stand-in of the remote strategy server: in-memory, loopback only, not the real server.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Bribebex.Engine.AIRobot;

namespace Bribebex.StrategyServer
{
    /// <summary>
    /// 一次回测（因子或策略）：检查时建立，启动时按请求算出全部每日明细，查询时按偏移分批返回
    /// </summary>
    public class BackTestRun
    {
        /// <summary>
        /// 每次查询最多返回的明细条数
        /// </summary>
        public const int PageRows = 5;

        public string Id;
        public string Kind;
        public string Name;
        public string Frequency;
        public string FactorId;
        public string StrategyId;
        public DateTime Created = DateTime.Now;
        public DateTime StartDate;
        public DateTime EndDate;
        public decimal Balance;
        public StrategyEntrustDetailInfo Entrust = new StrategyEntrustDetailInfo();
        public bool Started;
        public bool Stopped;

        /// <summary>
        /// 失败原因；第一次报告失败后，下一次查询时才写入错误日志（日志落后一次查询）
        /// </summary>
        public string Failure;
        public int FailReports;
        public readonly List<BackTestDetailInfo> Rows = new List<BackTestDetailInfo>();
        public int Served;
        public readonly StringBuilder Log = new StringBuilder();
        public readonly StringBuilder ErrorLog = new StringBuilder();

        /// <summary>
        /// 按规则回测：第一天用 资金×capital_use_ratio（不在 (0,1] 时为 1）按整手买入 600000，
        /// 第 hold_days 天（未设置时最后一天）卖出；买不起一手时回测失败
        /// </summary>
        public void Simulate()
        {
            List<DateTime> days = Market.Days(this.StartDate, this.EndDate, this.Frequency);
            string code = Market.Stocks[0][0];
            decimal ratio = this.Entrust.capital_use_ratio > 0 && this.Entrust.capital_use_ratio <= 1 ? this.Entrust.capital_use_ratio : 1;
            int sellAt = this.Entrust.hold_days > 0 ? Math.Min((int)this.Entrust.hold_days, days.Count) - 1 : days.Count - 1;
            decimal firstPrice = Market.Price(code, days[0]);
            long amount = (long)Math.Floor(this.Balance * ratio / (firstPrice * 100)) * 100;
            this.Log.AppendFormat("{0:yyyy-MM-dd HH:mm:ss} 回测 {1} 开始：{2:yyyy-MM-dd} 至 {3:yyyy-MM-dd}，频率 {4}，初始资金 {5}\n", DateTime.Now, this.Id, this.StartDate, this.EndDate, this.Frequency, this.Balance);
            if (amount == 0)
            {
                this.Failure = string.Format(CultureInfo.InvariantCulture, "资金不足：{0} 元买不到一手 {1}（每手 {2} 元）", this.Balance * ratio, code, firstPrice * 100);
                this.Log.Append("回测失败\n");
                return;
            }
            decimal cash = this.Balance;
            decimal previous = this.Balance;
            decimal peak = this.Balance;
            decimal drawdown = 0;
            long hold = 0;
            for (int i = 0; i < days.Count; i++)
            {
                decimal price = Market.Price(code, days[i]);
                BackTestDetailInfo row = new BackTestDetailInfo { publish_time = days[i], transactions = new List<BackTestTransactionInfo>(), positions = new List<BackTestPositionInfo>() };
                if (i == 0)
                {
                    cash -= this.Trade(row, code, "buy", amount, price);
                    hold = amount;
                }
                if (i == sellAt)
                {
                    cash += this.Trade(row, code, "sell", hold, price);
                    hold = 0;
                }
                if (hold > 0)
                {
                    row.positions.Add(new BackTestPositionInfo { stock_code = code, last_price = price, hold_amount = hold, cost_basis = firstPrice });
                }
                decimal value = cash + hold * price;
                peak = Math.Max(peak, value);
                drawdown = Math.Max(drawdown, (peak - value) / peak);
                row.ending_cash = cash;
                row.pnl = value - previous;
                previous = value;
                row.algorithm_period_return = Math.Round(value / this.Balance - 1, 6);
                row.benchmark_period_return = Math.Round(price / firstPrice - 1, 6);
                row.annualized_return = Math.Round(row.algorithm_period_return * 250 / (i + 1), 6);
                row.alpha = row.algorithm_period_return - row.benchmark_period_return;
                row.beta = hold > 0 ? 1 : 0;
                row.max_drawdown = Math.Round(drawdown, 6);
                row.number_of_transactions = row.transactions.Count;
                this.Rows.Add(row);
            }
            this.Log.AppendFormat("回测完成：{0} 个交易日，收益率 {1}\n", this.Rows.Count, this.Rows[this.Rows.Count - 1].algorithm_period_return);
        }

        /// <summary>
        /// 成交一笔（佣金万分之三），返回卖出所得或买入所花的资金
        /// </summary>
        private decimal Trade(BackTestDetailInfo row, string code, string direction, long amount, decimal price)
        {
            decimal commission = Math.Round(amount * price * 0.0003m, 2);
            DateTime time = row.publish_time.AddMinutes(direction == "buy" ? 570 : 897);
            row.transactions.Add(new BackTestTransactionInfo { stock_code = code, business_direction = direction, business_amount = amount, business_price = price, commission = commission, create_time = time });
            this.Log.AppendFormat("{0:yyyy-MM-dd HH:mm} {1} {2} {3} 股，价格 {4}\n", time, direction == "buy" ? "买入" : "卖出", code, amount, price);
            return direction == "buy" ? amount * price + commission : amount * price - commission;
        }

        public HisBackTestInfo History()
        {
            int end = this.Stopped ? this.Served : this.Rows.Count;
            BackTestDetailInfo last = end > 0 ? this.Rows[end - 1] : null;
            return new HisBackTestInfo
            {
                backtest_id = this.Id,
                name = this.Name,
                baseCapital = this.Balance.ToString(CultureInfo.InvariantCulture),
                frequency = this.Frequency,
                time = this.Created.ToString("yyyy-MM-dd HH:mm:ss"),
                startTime = this.StartDate.ToString("yyyy-MM-dd"),
                endTime = this.EndDate.ToString("yyyy-MM-dd"),
                algorithm_period_return = last == null ? 0 : last.algorithm_period_return,
                max_drawdown = last == null ? 0 : last.max_drawdown,
                speed_of_progress = this.Rows.Count == 0 ? 0 : (decimal)end / this.Rows.Count
            };
        }
    }

    public partial class StrategyService
    {
        private BackTestRun FindRun(Call c)
        {
            return c.User.Runs.FirstOrDefault(r => r.Id == c["backTestId"]);
        }

        /// <summary>
        /// 检查：日期、区间内的交易日、初始资金、（因子回测）因子；通过时建立回测并返回编号
        /// </summary>
        private string BackTestCheck(Call c, bool factor)
        {
            DateTime start;
            DateTime end;
            if (!Call.TryDate(c["start_date"], out start) || !Call.TryDate(c["end_date"], out end))
            {
                return Reply.Fail("回测日期格式错误");
            }
            if (end < start)
            {
                return Reply.Fail("结束日期早于开始日期");
            }
            if (Market.Days(start, end, c["frequency"]).Count == 0)
            {
                return Reply.Fail("回测区间内没有交易日");
            }
            if (c.Number("start_balance", 0) <= 0)
            {
                return Reply.Fail("初始资金必须大于0");
            }
            if (factor && this.FindFactor(c, c["factor_id"]) == null)
            {
                return Reply.Fail("因子不存在：" + c["factor_id"]);
            }
            BackTestRun run = new BackTestRun
            {
                Id = NextId().ToString(),
                Kind = factor ? "backtest_type_a1" : "backtest_type_b1",
                Frequency = c["frequency"],
                FactorId = factor ? c["factor_id"] : null,
                StartDate = start,
                EndDate = end,
                Balance = c.Number("start_balance", 0)
            };
            run.Name = (factor ? "因子回测 " : "策略回测 ") + run.Id;
            c.User.Runs.Add(run);
            return Reply.Ok(new BackTestIdInfo { backtest_id = run.Id, date = Market.Days(start, end, run.Frequency).Select(d => d.ToString("yyyy-MM-dd")).ToArray() });
        }

        /// <summary>
        /// 启动：记录委托规则（因子回测取因子的，策略回测取请求中的交易参数）并算出明细
        /// </summary>
        private string BackTestStart(Call c, bool factor)
        {
            BackTestRun run = this.FindRun(c);
            if (run == null || run.Started)
            {
                return Reply.Fail(run == null ? "回测不存在" : "回测已启动");
            }
            if (factor)
            {
                StrategyFactorDetailInfo info = this.FindFactor(c, run.FactorId);
                if (info == null)
                {
                    return Reply.Fail("因子不存在：" + run.FactorId);
                }
                run.Entrust = info.entrust;
                run.StrategyId = c["strategy_id"];
            }
            else
            {
                c.Bind(run.Entrust);
            }
            run.Started = true;
            run.Simulate();
            return Reply.Done();
        }

        /// <summary>
        /// 结束：已返回的明细之后不再有明细
        /// </summary>
        private string BackTestEnd(Call c)
        {
            BackTestRun run = this.FindRun(c);
            if (run == null)
            {
                return Reply.Fail("回测不存在");
            }
            run.Stopped = true;
            run.Log.Append("回测已终止\n");
            return Reply.Done();
        }

        /// <summary>
        /// 按偏移查询明细：errorno 0 带新明细和新偏移；全部返回后 errorno 1（结束）；失败的回测 errorno 2
        /// </summary>
        private string BackTestQry(Call c)
        {
            BackTestRun run = this.FindRun(c);
            if (run == null)
            {
                return Reply.Fail("回测不存在");
            }
            int position = Math.Max(0, (int)c.Number("position", 0));
            BackTestListInfo page = new BackTestListInfo { offset = position.ToString(), factor_info_list = new List<BackTestDetailInfo>() };
            if (run.Failure != null)
            {
                run.FailReports++;
                if (run.FailReports > 1 && run.ErrorLog.Length == 0)
                {
                    run.ErrorLog.AppendFormat("{0:yyyy-MM-dd HH:mm:ss} 回测 {1} 失败：{2}\n", DateTime.Now, run.Id, run.Failure);
                }
                return Reply.Code(2, run.Failure, page);
            }
            if (!run.Started)
            {
                return Reply.Code(3, "回测尚未启动", page);
            }
            int end = run.Stopped ? run.Served : run.Rows.Count;
            if (position >= end)
            {
                return Reply.Code(1, run.Stopped ? "回测已终止" : "回测完成", page);
            }
            page.factor_info_list = run.Rows.GetRange(position, Math.Min(BackTestRun.PageRows, end - position));
            page.offset = (position + page.factor_info_list.Count).ToString();
            run.Served = Math.Max(run.Served, position + page.factor_info_list.Count);
            return Reply.Ok(page);
        }

        /// <summary>
        /// 普通/错误日志：position 之后的内容和新偏移（字符数）；tailcount 大于 0 时只取最后几行
        /// </summary>
        private string BackTestLog(Call c, bool error)
        {
            BackTestRun run = this.FindRun(c);
            if (run == null)
            {
                return Reply.Fail("回测不存在");
            }
            string text = (error ? run.ErrorLog : run.Log).ToString();
            string content = text.Substring(Math.Min(text.Length, Math.Max(0, (int)c.Number("position", 0))));
            int tail = (int)c.Number("tailcount", 0);
            if (tail > 0 && content.Length > 0)
            {
                content = string.Join("\n", content.TrimEnd('\n').Split('\n').TakeLast(tail)) + "\n";
            }
            return Reply.Ok(content.Length == 0 ? null : new BackTestLogInfo { offset = text.Length.ToString(), log_content = content });
        }

        private string BackTestEntrust(Call c)
        {
            BackTestRun run = this.FindRun(c);
            return run == null ? Reply.Fail("回测不存在") : Reply.Ok(run.Entrust);
        }

        /// <summary>
        /// 历史回测（已启动的，最新的在前），position 为页码，每页 50 条
        /// </summary>
        private string HisList(Call c)
        {
            List<BackTestRun> runs = c.User.Runs.Where(r => r.Started).Reverse().ToList();
            int page = Math.Max(1, (int)c.Number("position", 1));
            List<HisBackTestInfo> rows = runs.Skip((page - 1) * 50).Take(50).Select(r => r.History()).ToList();
            return Reply.List(rows, new HisBackTestListInfo { backtest_list = rows, total_bars = runs.Count });
        }

        private string HisFactorInfo(Call c)
        {
            BackTestRun run = this.FindRun(c);
            if (run == null)
            {
                return Reply.Fail("回测不存在");
            }
            return Reply.Ok(new BackTestFactorInfo
            {
                date = Market.Days(run.StartDate, run.EndDate, run.Frequency).Select(d => d.ToString("yyyy-MM-dd")).ToArray(),
                factor_id_list = run.FactorId ?? string.Empty,
                backtest_type = run.Kind
            });
        }

        private string HisRename(Call c)
        {
            BackTestRun run = this.FindRun(c);
            if (run == null || string.IsNullOrEmpty(c["userStrategyName"]))
            {
                return Reply.Fail(run == null ? "回测不存在" : "名称不能为空");
            }
            run.Name = c["userStrategyName"];
            return Reply.Done();
        }

        private string HisDelete(Call c)
        {
            BackTestRun run = this.FindRun(c);
            if (run == null)
            {
                return Reply.Fail("回测不存在");
            }
            c.User.Runs.Remove(run);
            return Reply.Done();
        }
    }
}
