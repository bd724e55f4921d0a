// Stand-in of the remote strategy server: in-memory, loopback only, not the real server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Bribebex.Engine.AIRobot;

namespace Bribebex.StrategyServer
{
    /// <summary>
    /// 替身的行情：两只股票，价格由代码和日期按规则算出；交易日为周一至周五
    /// </summary>
    public static class Market
    {
        public static readonly string[][] Stocks = { new[] { "600000", "浦发银行" }, new[] { "000001", "平安银行" } };

        public static decimal Price(string code, DateTime day)
        {
            return (code.StartsWith("6") ? 10m : 12m) + 0.1m * ((day.DayOfYear * 7 + code[code.Length - 1]) % 11);
        }

        /// <summary>
        /// 回测的交易日：区间内的周一至周五；频率为 Nd（N&gt;1）时每 N 个交易日一条
        /// </summary>
        public static List<DateTime> Days(DateTime start, DateTime end, string frequency)
        {
            int step;
            if (frequency == null || !frequency.EndsWith("d") || !int.TryParse(frequency.TrimEnd('d'), out step) || step < 1)
            {
                step = 1;
            }
            List<DateTime> days = new List<DateTime>();
            for (DateTime day = start; day <= end; day = day.AddDays(1))
            {
                if (day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday)
                {
                    days.Add(day);
                }
            }
            return days.Where((day, i) => i % step == 0).ToList();
        }
    }

    /// <summary>
    /// 一次实盘交易：启动参数、委托、成交、持仓、资金和日志
    /// </summary>
    public class TradeRun
    {
        public const string Open = "2";
        public const string Withdrawn = "6";
        public const string Filled = "8";

        public string Id;
        public string Frequency;
        public string StrategyId;
        public StrategyTradeStatus Status = StrategyTradeStatus.Runing;
        public DateTime Day;
        public List<TradeFactorKeyValue> Params;
        public decimal InitialCash;
        public decimal Cash;
        public readonly List<StrategyTradeEntrustInfo> Entrusts = new List<StrategyTradeEntrustInfo>();
        public readonly List<StrategyTradeBusinessInfo> Businesses = new List<StrategyTradeBusinessInfo>();
        public readonly List<StrategyTradePositionInfo> Positions = new List<StrategyTradePositionInfo>();
        public readonly StringBuilder Log = new StringBuilder();

        public StrategyTradeEntrustInfo Entrust(string code, string name, string direction, long amount, decimal price)
        {
            StrategyTradeEntrustInfo entrust = new StrategyTradeEntrustInfo
            {
                entrust_no = StrategyService.NextId().ToString(),
                entrust_time = this.Day.AddHours(9.5).AddMinutes(this.Entrusts.Count),
                stock_code = code,
                stock_name = name,
                order_direction = direction,
                order_amount = amount,
                order_price = price,
                order_status = Open
            };
            this.Entrusts.Add(entrust);
            this.Log.AppendFormat("{0:yyyy-MM-dd HH:mm:ss} 委托 {1}：{2} {3} {4} 股，价格 {5}\n", entrust.entrust_time, entrust.entrust_no, direction, code, amount, price);
            return entrust;
        }

        /// <summary>
        /// 买入委托全部成交：一笔成交、一条持仓，资金减少
        /// </summary>
        public void Fill(StrategyTradeEntrustInfo entrust)
        {
            DateTime time = entrust.entrust_time.AddMinutes(1);
            decimal balance = entrust.order_amount * entrust.order_price;
            entrust.order_status = Filled;
            this.Cash -= balance;
            this.Businesses.Add(new StrategyTradeBusinessInfo
            {
                entrust_no = entrust.entrust_no,
                business_id = StrategyService.NextId().ToString(),
                business_time = time,
                stock_code = entrust.stock_code,
                stock_name = entrust.stock_name,
                order_direction = entrust.order_direction,
                business_amount = entrust.order_amount,
                business_price = entrust.order_price,
                business_balance = balance
            });
            this.Positions.Add(new StrategyTradePositionInfo
            {
                position_time = time,
                stock_code = entrust.stock_code,
                stock_name = entrust.stock_name,
                current_amount = entrust.order_amount,
                enable_amount = entrust.order_amount,
                hold_amount = entrust.order_amount,
                cost_basis = entrust.order_price,
                last_price = entrust.order_price,
                market_value = balance
            });
            this.Log.AppendFormat("{0:yyyy-MM-dd HH:mm:ss} 成交 {1}：{2} 股\n", time, entrust.entrust_no, entrust.order_amount);
        }

        public decimal TotalValue()
        {
            return this.Cash + this.Positions.Sum(p => p.hold_amount * p.last_price);
        }
    }

    public partial class StrategyService
    {
        private TradeRun FindTrade(Call c)
        {
            return c.User.Trades.FirstOrDefault(t => t.Id == c["trade_id"]);
        }

        /// <summary>
        /// 启动实盘：记录参数；资金 capital_of_transaction（未设置时 1000000），
        /// 每只股票按 capital_of_per_share（未设置时 100000）整手委托买入，第一笔立即成交，其余挂单
        /// </summary>
        private string TradeStart(Call c)
        {
            if (string.IsNullOrEmpty(c["frequency"]))
            {
                return Reply.Fail("缺少交易频率");
            }
            string[] own = { "userid", "frequency", "strategy_id" };
            TradeRun trade = new TradeRun
            {
                Id = NextId().ToString(),
                Frequency = c["frequency"],
                StrategyId = c["strategy_id"],
                Day = c.User.Day,
                Params = c.Pairs.Where(p => !own.Contains(p.Key)).GroupBy(p => p.Key).Select(g => new TradeFactorKeyValue { Key = g.Key, Value = g.Last().Value }).ToList()
            };
            decimal capital = c.Number("capital_of_transaction", -1);
            decimal perShare = c.Number("capital_of_per_share", -1);
            trade.Cash = trade.InitialCash = capital > 0 ? capital : 1000000m;
            trade.Log.AppendFormat("{0:yyyy-MM-dd} 实盘 {1} 启动，频率 {2}，资金 {3}\n", trade.Day, trade.Id, trade.Frequency, trade.Cash);
            foreach (string[] stock in Market.Stocks)
            {
                decimal price = Market.Price(stock[0], trade.Day);
                long amount = (long)Math.Floor((perShare > 0 ? perShare : 100000m) / (price * 100)) * 100;
                if (amount > 0)
                {
                    trade.Entrust(stock[0], stock[1], "buy", amount, price);
                }
            }
            if (trade.Entrusts.Count > 0)
            {
                trade.Fill(trade.Entrusts[0]);
            }
            c.User.Trades.Add(trade);
            return Reply.Ok(new StrategyTradeIdInfo { trade_id = trade.Id });
        }

        private string TradeStop(Call c)
        {
            TradeRun trade = this.FindTrade(c);
            if (trade == null)
            {
                return Reply.Fail("实盘不存在");
            }
            trade.Status = StrategyTradeStatus.Stop;
            trade.Log.AppendFormat("实盘 {0} 已停止\n", trade.Id);
            return Reply.Done();
        }

        /// <summary>
        /// 用户最近一次实盘及其状态；没有实盘时为已停止、没有编号
        /// </summary>
        private string TradeInfo(Call c)
        {
            TradeRun trade = c.User.Trades.LastOrDefault();
            return Reply.Ok(trade == null ? new StrategyTradeInfo { trade_status = StrategyTradeStatus.Stop } : new StrategyTradeInfo { trade_id = trade.Id, frequency = trade.Frequency, trade_status = trade.Status });
        }

        private string TradeLog(Call c)
        {
            TradeRun trade = this.FindTrade(c);
            if (trade == null)
            {
                return Reply.Fail("实盘不存在");
            }
            string text = trade.Log.ToString();
            string content = text.Substring(Math.Min(text.Length, Math.Max(0, (int)c.Number("position", 0))));
            return Reply.Ok(content.Length == 0 ? null : new BackTestLogInfo { offset = text.Length.ToString(), log_content = content });
        }

        /// <summary>
        /// 委托、成交、持仓列表：按日期（yyyyMMdd，0 或空为全部）过滤，position 为页码，每页 50 条
        /// </summary>
        private string TradePage<T>(Call c, Func<TradeRun, List<T>> rows, Func<T, DateTime> time, Func<List<T>, int, object> wrap)
        {
            TradeRun trade = this.FindTrade(c);
            if (trade == null)
            {
                return Reply.Fail("实盘不存在");
            }
            string date = (c["date"] ?? string.Empty).Replace("-", string.Empty);
            List<T> day = rows(trade).Where(r => date.Length == 0 || date == "0" || time(r).ToString("yyyyMMdd") == date).ToList();
            int page = Math.Max(1, (int)c.Number("position", 1));
            List<T> part = day.Skip((page - 1) * 50).Take(50).ToList();
            return Reply.List(part, wrap(part, day.Count));
        }

        private string TradeFund(Call c)
        {
            TradeRun trade = this.FindTrade(c);
            return trade == null ? Reply.Fail("实盘不存在") : Reply.Ok(new StrategyTradeFund { cash = trade.Cash, total_value = trade.TotalValue() });
        }

        /// <summary>
        /// 撤单：只有未成交（状态 2）的委托可撤，撤后状态为 6
        /// </summary>
        private string TradeWithdraw(Call c)
        {
            TradeRun trade = this.FindTrade(c);
            StrategyTradeEntrustInfo entrust = trade == null ? null : trade.Entrusts.FirstOrDefault(e => e.entrust_no == c["entrust_no"]);
            if (entrust == null || entrust.order_status != TradeRun.Open)
            {
                return Reply.Fail(entrust == null ? "委托不存在" : "委托不可撤单，状态 " + entrust.order_status);
            }
            entrust.order_status = TradeRun.Withdrawn;
            trade.Log.AppendFormat("撤单 {0}\n", entrust.entrust_no);
            return Reply.Done();
        }

        /// <summary>
        /// 一键卖出：每条可卖持仓按最新价委托卖出，可卖数量变为 0
        /// </summary>
        private string TradeSellAll(Call c)
        {
            TradeRun trade = this.FindTrade(c);
            if (trade == null)
            {
                return Reply.Fail("实盘不存在");
            }
            List<StrategyTradePositionInfo> sellable = trade.Positions.Where(p => p.enable_amount > 0).ToList();
            if (sellable.Count == 0)
            {
                return Reply.Fail("没有可卖的持仓");
            }
            foreach (StrategyTradePositionInfo position in sellable)
            {
                trade.Entrust(position.stock_code, position.stock_name, "sell", position.enable_amount, position.last_price);
                position.enable_amount = 0;
            }
            return Reply.Done("已委托卖出 " + sellable.Count + " 只");
        }

        /// <summary>
        /// 收益曲线：交易日一条（由资金、持仓和成交算出），position 之后的部分
        /// </summary>
        private string TradeResult(Call c)
        {
            TradeRun trade = this.FindTrade(c);
            if (trade == null)
            {
                return Reply.Fail("实盘不存在");
            }
            BackTestDetailInfo row = new BackTestDetailInfo
            {
                publish_time = trade.Day,
                ending_cash = trade.Cash,
                algorithm_period_return = trade.TotalValue() / trade.InitialCash - 1,
                number_of_transactions = trade.Businesses.Count,
                transactions = trade.Businesses.Select(b => new BackTestTransactionInfo { stock_code = b.stock_code, business_direction = b.order_direction, business_amount = b.business_amount, business_price = b.business_price, create_time = b.business_time }).ToList(),
                positions = trade.Positions.Select(p => new BackTestPositionInfo { stock_code = p.stock_code, last_price = p.last_price, hold_amount = p.hold_amount, cost_basis = p.cost_basis }).ToList()
            };
            List<BackTestDetailInfo> rows = new List<BackTestDetailInfo> { row }.Skip(Math.Max(0, (int)c.Number("position", 0))).ToList();
            return Reply.Ok(new StrategyTradeResult { offset = "1", factor_info_list = rows });
        }

        private string TradeStat(Call c)
        {
            TradeRun trade = this.FindTrade(c);
            if (trade == null)
            {
                return Reply.Fail("实盘不存在");
            }
            decimal ratio = trade.TotalValue() / trade.InitialCash - 1;
            return Reply.Ok(new StrategyTradeStat { number_of_transactions = trade.Businesses.Count, algorithm_period_return = ratio, max_drawdown = Math.Max(0, -ratio) });
        }

        private string TradeFactorInfo(Call c)
        {
            TradeRun trade = this.FindTrade(c);
            return trade == null ? Reply.Fail("实盘不存在") : Reply.Ok(new TradeFactorInfoQuery { trade_id = trade.Id, frequency = trade.Frequency, strategy_id = trade.StrategyId, factor_list = trade.Params });
        }

        private string AiDateSetting(Call c)
        {
            DateTime day;
            if (!Call.TryDate(c["ai_date"], out day))
            {
                return Reply.Fail("AI 日期格式错误：" + c["ai_date"]);
            }
            c.User.AiDate = day;
            return Reply.Done();
        }

        #region 新股

        /// <summary>
        /// 当日新股：交易日的一只，代码和发行价由日期算出
        /// </summary>
        private static NewStockInfo NewStockOf(DateTime day)
        {
            string code = "78" + day.DayOfYear.ToString("D4");
            return new NewStockInfo { exchange_type = "1", stock_code = code, stock_name = "新股" + code, issue_price = 10 + day.DayOfYear % 20, max_amount = 10000 };
        }

        private string NewStocks(Call c)
        {
            return Reply.Ok(new NewStockInfoList { stock_list = new List<NewStockInfo> { NewStockOf(c.User.Day) } });
        }

        /// <summary>
        /// 申购：记下委托并当即摇号，每笔中签 min(申购数量, 500) 股
        /// </summary>
        private string NewStockEntrust(Call c, string account)
        {
            NewStockInfo stock = NewStockOf(c.User.Day);
            decimal amount = c.Number("order_amount", 0);
            if (c["stock_code"] != stock.stock_code || amount <= 0 || amount > stock.max_amount)
            {
                return Reply.Fail(c["stock_code"] != stock.stock_code ? "今日没有该新股：" + c["stock_code"] : "申购数量无效：" + c["order_amount"]);
            }
            if (!c.User.NewStockLucks.ContainsKey(account))
            {
                c.User.NewStockLucks[account] = new List<NewStockLuckInfo>();
            }
            c.User.NewStockLucks[account].Add(new NewStockLuckInfo { stock_code = stock.stock_code, stock_name = stock.stock_name, luck_amount = Math.Min((long)amount, 500), luck_price = stock.issue_price });
            return Reply.Ok(new NewStockEntrustResultInfo { entrust_no = NextId().ToString() });
        }

        private string NewStockLucks(Call c, string account)
        {
            List<NewStockLuckInfo> lucks;
            if (!c.User.NewStockLucks.TryGetValue(account, out lucks))
            {
                lucks = new List<NewStockLuckInfo>();
            }
            return Reply.List(lucks, new NewStockLuckInfoList { luck_list = lucks });
        }

        #endregion
    }
}
