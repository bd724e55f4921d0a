/*
 * Data shapes for live strategy trading. They cover the trade id and frequency, orders, fills,
 * positions and funds; an income curve made of the same daily details used by backtests; summary
 * statistics; and the parameters a trade was started with. The list classes wrap these records for
 * the query replies.
 */
using System;
using System.Collections.Generic;

namespace Bribebex.Engine.AIRobot
{
    /// <summary>
    /// 实盘交易信息
    /// </summary>
    public class StrategyTradeInfo
    {
        public string trade_id;
        public string frequency;
        public StrategyTradeStatus trade_status;
    }

    /// <summary>
    /// 实盘交易编号
    /// </summary>
    public class StrategyTradeIdInfo
    {
        public string trade_id;
    }

    /// <summary>
    /// 实盘委托
    /// </summary>
    public class StrategyTradeEntrustInfo
    {
        public string entrust_no;
        /// <summary>
        /// Times in the live records are DateTime values, while quantities are whole numbers (long)
        /// and prices decimals.
        /// </summary>
        public DateTime entrust_time;
        public string stock_code;
        public string stock_name;
        public string order_direction;
        public long order_amount;
        public decimal order_price;
        public string order_status;
    }

    /// <summary>
    /// 实盘委托列表
    /// </summary>
    public class StrategyTradeEntrustListInfo
    {
        /// <summary>
        /// The live order, fill and position lists each use their own field name: orders,
        /// transactions and positions.
        /// </summary>
        public List<StrategyTradeEntrustInfo> orders;
    }

    /// <summary>
    /// 实盘成交
    /// </summary>
    public class StrategyTradeBusinessInfo
    {
        public string entrust_no;
        public string business_id;
        public DateTime business_time;
        public string stock_code;
        public string stock_name;
        public string order_direction;
        public long business_amount;
        public decimal business_price;
        /// <summary>
        /// business_balance is kept alongside amount and price as its own value, so it is read as
        /// given, not recomputed here.
        /// </summary>
        public decimal business_balance;
    }

    /// <summary>
    /// 实盘成交列表
    /// </summary>
    public class StrategyTradeBusinessListInfo
    {
        public List<StrategyTradeBusinessInfo> transactions;
    }

    /// <summary>
    /// 实盘持仓
    /// </summary>
    public class StrategyTradePositionInfo
    {
        public DateTime position_time;
        public string stock_code;
        public string stock_name;
        public long current_amount;
        public long enable_amount;
        /// <summary>
        /// Three separate quantities are kept for each position: current_amount, enable_amount and
        /// hold_amount.
        /// </summary>
        public long hold_amount;
        public decimal cost_basis;
        public decimal last_price;
        public decimal income_balance;
        public decimal market_value;
    }

    /// <summary>
    /// 实盘持仓列表
    /// </summary>
    public class StrategyTradePositionListInfo
    {
        public List<StrategyTradePositionInfo> positions;
        /// <summary>
        /// This count sits beside the positions list, not inside each position record.
        /// </summary>
        public int total_business;
    }

    /// <summary>
    /// 实盘资金（代码只用到类型，取其名称所示的最简形式：可用资金和总资产）
    /// </summary>
    public class StrategyTradeFund
    {
        public decimal cash;
        public decimal total_value;
    }

    /// <summary>
    /// 实盘收益曲线（代码只用到类型，取其名称所示的最简形式：新的偏移量和每日收益）
    /// </summary>
    public class StrategyTradeResult
    {
        public string offset;
        /// <summary>
        /// The live curve reuses BackTestDetailInfo and the same offset-plus-additions shape as
        /// BackTestListInfo, so one display path can serve both live and backtest curves.
        /// </summary>
        public List<BackTestDetailInfo> factor_info_list;
    }

    /// <summary>
    /// 实盘统计（代码只用到类型，取其名称所示的最简形式）
    /// </summary>
    public class StrategyTradeStat
    {
        public int number_of_transactions;
        public decimal algorithm_period_return;
        public decimal max_drawdown;
    }

    /// <summary>
    /// 实盘交易的因子参数（代码只用到类型，取其名称所示的最简形式：启动时的参数）
    /// </summary>
    public class TradeFactorInfoQuery
    {
        public string trade_id;
        public string frequency;
        public string strategy_id;
        /// <summary>
        /// Start parameters come back as ordered key/value pairs, the same TradeFactorKeyValue type
        /// used for backtest and trade extra parameters.
        /// </summary>
        public List<TradeFactorKeyValue> factor_list;
    }
}
