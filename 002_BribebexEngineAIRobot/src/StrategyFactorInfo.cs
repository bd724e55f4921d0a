/*
 * Describes one combined strategy factor. It holds owner and name fields, the ids of the models it
 * uses, a stock-selection part with valuation and size thresholds, a risk part of industry
 * moving-average flags, and an entrust part with price references and ratios. Small classes for
 * the returned id and a list wrapper follow. The constructor creates every part, so a new factor
 * has no null sub-object and all its numbers start at 0, which AIRobotStatic treats as unset.
 */
using System.Collections.Generic;

namespace Bribebex.Engine.AIRobot
{
    /// <summary>
    /// 策略因子（组合策略）明细：选股策略、风险过滤、委托规则
    /// </summary>
    public class StrategyFactorDetailInfo
    {
        public string user_id;
        public string factor_id;
        public string factor_name;
        public string custom_strategy_id;
        public string custom_strategy_name;
        public List<string> model_id_list;
        public StrategyFactorStrategyInfo strategy;
        public StrategyFactorRiskInfo risk;
        public StrategyEntrustDetailInfo entrust;

        /// <summary>
        /// Creating each part here lets callers write, for example, factor.strategy.roe or
        /// factor.risk.indus_ma5_up right after construction, without null checks.
        /// </summary>
        public StrategyFactorDetailInfo()
        {
            this.model_id_list = new List<string>();
            this.strategy = new StrategyFactorStrategyInfo();
            this.risk = new StrategyFactorRiskInfo();
            this.entrust = new StrategyEntrustDetailInfo();
        }
    }

    /// <summary>
    /// 因子的选股策略
    /// </summary>
    public class StrategyFactorStrategyInfo
    {
        /// <summary>
        /// High/low fields come in pairs that bound a range, for example pe_times_low to
        /// pe_times_high. A value of 0 in any field means the condition is not set.
        /// </summary>
        public decimal pe_times_high;
        public decimal pe_times_low;
        public decimal pb_times_high;
        public decimal pb_times_low;
        public decimal dividend_ratio;
        public decimal transfer_ratio;
        public decimal growing_forecast;
        public decimal total_value_low;
        public decimal total_value_high;
        public decimal float_value;
        public decimal naps;
        public decimal roe;
        public decimal circulation;
        /// <summary>
        /// circulation and circulation_low form a pair, the same way as the other high/low bounds,
        /// with 0 again meaning unset.
        /// </summary>
        public decimal circulation_low;
    }

    /// <summary>
    /// 因子的行业趋势风险过滤（0/1）
    /// </summary>
    public class StrategyFactorRiskInfo
    {
        /// <summary>
        /// There is one flag for each moving-average period, 5, 10, 20, 30, 60 and 120. The periods
        /// and names are the same as the indus flags in StrategyModelDetailInfo.
        /// </summary>
        public int indus_ma5_up;
        public int indus_ma10_up;
        public int indus_ma20_up;
        public int indus_ma30_up;
        public int indus_ma60_up;
        public int indus_ma120_up;
    }

    /// <summary>
    /// 委托规则（因子的委托部分，也是回测委托查询的返回）
    /// </summary>
    public class StrategyEntrustDetailInfo
    {
        public PriceRefer buy_price_refer;
        public PriceRefer stop_profit_refer;
        public PriceRefer stop_loss_refer;
        /// <summary>
        /// The ratios, capital amounts, max_position and hold_days are all decimals. Like the
        /// selection fields, they start at 0 in a new factor.
        /// </summary>
        public decimal buy_refer_ratio;
        public decimal capital_use_ratio;
        public decimal profit_refer_ratio;
        public decimal loss_refer_ratio;
        public decimal capital_of_per_share;
        public decimal max_position;
        public decimal hold_days;
        public decimal capital_of_transaction;
        public decimal sell_refer_ratio;
    }

    /// <summary>
    /// 因子编号
    /// </summary>
    public class StrategyFactorIdInfo
    {
        /// <summary>
        /// The factor id is a string here and in StrategyFactorDetailInfo, while model ids in
        /// model_id_list are also strings.
        /// </summary>
        public string factor_id;
    }

    /// <summary>
    /// 因子列表（代码只用到类型，取其名称所示的最简形式）
    /// </summary>
    public class StrategyFactorInfoList
    {
        public List<StrategyFactorDetailInfo> factor_list;
    }
}
