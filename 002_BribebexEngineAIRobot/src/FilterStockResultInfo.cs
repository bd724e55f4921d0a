/*
 * Data shapes for stock-filter results and custom strategies. The list classes only wrap a List of
 * the item type.
 */
using System.Collections.Generic;

namespace Bribebex.Engine.AIRobot
{
    /// <summary>
    /// 选股结果
    /// </summary>
    public class FilterStockResultInfo
    {
        public string stock_code;
        public string stock_name;
        /// <summary>
        /// The creation time is a plain string here, unlike the DateTime times used in the trade
        /// classes.
        /// </summary>
        public string create_time;
    }

    /// <summary>
    /// 选股结果列表（代码只用到类型，取其名称所示的最简形式）
    /// </summary>
    public class FilterStockResultListInfo
    {
        public List<FilterStockResultInfo> result_list;
    }

    /// <summary>
    /// 自定义策略
    /// </summary>
    public class CustomStrategyInfo
    {
        public string id;
        public string name;
        /// <summary>
        /// All three custom-strategy fields are strings, the id included.
        /// </summary>
        public string attack_type;
    }

    /// <summary>
    /// 自定义策略列表，AttackReferStockList 为服务器返回的 data 数组
    /// </summary>
    public class CustomStrategyInfoList
    {
        public List<CustomStrategyInfo> AttackReferStockList;
    }
}
