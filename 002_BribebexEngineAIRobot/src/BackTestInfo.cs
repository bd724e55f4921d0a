/*
 * Plain data classes for backtest requests and server replies. A check returns a backtest id with
 * its dates. A result query returns a new offset plus the daily details added since the last
 * query, and each detail carries that day's transactions and positions. History is listed page by
 * page with a total count.
 */
using System;
using System.Collections.Generic;

namespace Bribebex.Engine.AIRobot
{
    /// <summary>
    /// 回测请求参数
    /// </summary>
    public class BackTestInfo
    {
        /// <summary>
        /// Every request value is a string, including numbers such as start_balance, so callers
        /// format them as text before sending.
        /// </summary>
        public string factor_id;
        public string testType;
        public string start_date;
        public string end_date;
        public string frequency;
        public string start_balance;
        public string strategy_id;
    }

    /// <summary>
    /// 回测/实盘交易的附加参数
    /// </summary>
    public class TradeFactorKeyValue
    {
        public string Key;

        public string Value;
    }

    /// <summary>
    /// 回测编号及回测日期（回测检查的返回）
    /// </summary>
    public class BackTestIdInfo
    {
        public string backtest_id;
        public string[] date;
    }

    /// <summary>
    /// 回测结果查询的返回：新的偏移量和新增的每日明细
    /// </summary>
    public class BackTestListInfo
    {
        /// <summary>
        /// The offset is kept as a string and comes back with each batch of added details, marking
        /// where the next query should continue.
        /// </summary>
        public string offset;
        public List<BackTestDetailInfo> factor_info_list;
    }

    /// <summary>
    /// 回测每日明细
    /// </summary>
    public class BackTestDetailInfo
    {
        /// <summary>
        /// This is the day the detail belongs to. The return, risk and cash figures below are
        /// values as of that day.
        /// </summary>
        public DateTime publish_time;
        public decimal algorithm_period_return;
        public decimal annualized_return;
        public decimal benchmark_period_return;
        public decimal alpha;
        public decimal beta;
        public decimal sharpe;
        public decimal sortino;
        public decimal max_drawdown;
        public int number_of_transactions;
        public decimal pnl;
        public decimal pnl_up;
        public decimal pnl_down;
        public decimal ending_cash;
        /// <summary>
        /// These are the day's trades and end-of-day holdings, held inside the daily record instead
        /// of in separate lists.
        /// </summary>
        public List<BackTestTransactionInfo> transactions;
        public List<BackTestPositionInfo> positions;
    }

    /// <summary>
    /// 回测成交
    /// </summary>
    public class BackTestTransactionInfo
    {
        public string stock_code;
        public string business_direction;
        public decimal business_amount;
        public decimal business_price;
        public decimal commission;
        public DateTime create_time;
    }

    /// <summary>
    /// 回测持仓
    /// </summary>
    public class BackTestPositionInfo
    {
        public string stock_code;
        public decimal last_price;
        public decimal hold_amount;
        public decimal cost_basis;
    }

    /// <summary>
    /// 回测日志（普通日志、错误日志、交易日志）
    /// </summary>
    public class BackTestLogInfo
    {
        /// <summary>
        /// All three log kinds share this shape: a string offset for continuing, plus the log text.
        /// </summary>
        public string offset;
        public string log_content;
    }

    /// <summary>
    /// 历史回测
    /// </summary>
    public class HisBackTestInfo
    {
        public string backtest_id;
        public string name;
        /// <summary>
        /// Capital, frequency and the three time fields are strings here, while the return,
        /// drawdown and progress figures are decimals.
        /// </summary>
        public string baseCapital;
        public string frequency;
        public string time;
        public string startTime;
        public string endTime;
        public decimal algorithm_period_return;
        public decimal max_drawdown;
        public decimal speed_of_progress;
    }

    /// <summary>
    /// 历史回测列表（分页）
    /// </summary>
    public class HisBackTestListInfo
    {
        public List<HisBackTestInfo> backtest_list;
        /// <summary>
        /// This is the total number of history records across all pages; backtest_list holds only
        /// the current page.
        /// </summary>
        public int total_bars;
    }

    /// <summary>
    /// 历史回测的因子信息
    /// </summary>
    public class BackTestFactorInfo
    {
        /// <summary>
        /// This carries the dates the backtest covered, the same array shape as
        /// BackTestIdInfo.date.
        /// </summary>
        public string[] date;

        /// <summary>
        /// 以;分隔的因子编号
        /// </summary>
        public string factor_id_list;
        public string backtest_type;
    }
}
