/*
 * Data shapes for strategy models. The detail record is flat and covers change ratio, turnover,
 * valuation, closing price against each moving average with high/low bounds, and up flags for the
 * stock's own averages and its industry's averages. The id reply and two list wrappers share the
 * same detail type.
 */
using System.Collections.Generic;

namespace Bribebex.Engine.AIRobot
{
    /// <summary>
    /// 策略模型明细
    /// </summary>
    public class StrategyModelDetailInfo
    {
        /// <summary>
        /// model_id is an int here and in StrategyModelIdInfo. StrategyFactorDetailInfo keeps model
        /// ids as strings in model_id_list, so ids must be converted when moving between the two.
        /// </summary>
        public int model_id;
        public decimal change_ratio;
        public decimal change_ratio_high;
        public decimal change_ratio_low;
        public int turnover_days;
        public decimal turnover_avg;
        public decimal pe_times;
        public decimal pb_times;
        public decimal close;
        /// <summary>
        /// Each period from 5 to 120 has a value plus a high and low bound. For example, close_ma5
        /// is bounded by close_ma5_low and close_ma5_high.
        /// </summary>
        public decimal close_ma5;
        public decimal close_ma5_high;
        public decimal close_ma5_low;
        public decimal close_ma10;
        public decimal close_ma10_high;
        public decimal close_ma10_low;
        public decimal close_ma20;
        public decimal close_ma20_high;
        public decimal close_ma20_low;
        public decimal close_ma30;
        public decimal close_ma30_high;
        public decimal close_ma30_low;
        public decimal close_ma60;
        public decimal close_ma60_high;
        public decimal close_ma60_low;
        public decimal close_ma120;
        public decimal close_ma120_high;
        public decimal close_ma120_low;
        /// <summary>
        /// The indiv flags refer to the stock's own moving averages and the indus flags to its
        /// industry's, over the same six periods.
        /// </summary>
        public int indiv_ma5_up;
        public int indiv_ma10_up;
        public int indiv_ma20_up;
        public int indiv_ma30_up;
        public int indiv_ma60_up;
        public int indiv_ma120_up;
        /// <summary>
        /// The industry flags have the same names and int type as those in StrategyFactorRiskInfo,
        /// so model and factor risk conditions line up field by field.
        /// </summary>
        public int indus_ma5_up;
        public int indus_ma10_up;
        public int indus_ma20_up;
        public int indus_ma30_up;
        public int indus_ma60_up;
        public int indus_ma120_up;
    }

    /// <summary>
    /// 策略模型编号（新增、修改、删除模型的返回）
    /// </summary>
    public class StrategyModelIdInfo
    {
        public int model_id;
    }

    /// <summary>
    /// 收藏的策略模型列表（代码只用到类型，取其名称所示的最简形式）
    /// </summary>
    public class StrategyModelInfo
    {
        /// <summary>
        /// This list and the export list below have the same model_list shape, so one element type
        /// serves collected and exported models alike.
        /// </summary>
        public List<StrategyModelDetailInfo> model_list;
    }

    /// <summary>
    /// 导出的全部策略模型（代码只用到类型，取其名称所示的最简形式）
    /// </summary>
    public class StrategyAllModelInfo
    {
        public List<StrategyModelDetailInfo> model_list;
    }
}
