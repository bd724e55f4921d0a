/*
 * Data shapes for new-share subscription: the day's issues, allotment results, the order sent to
 * the server, and the order number it returns.
 */
using System.Collections.Generic;

namespace Bribebex.Engine.AIRobot
{
    /// <summary>
    /// 新股申购委托参数
    /// </summary>
    public class NewStockEntrustInfo
    {
        /// <summary>
        /// Every order field is a string. NewStockInfo holds issue_price as decimal and max_amount
        /// as long, so those values must be turned into text when an order is built from a listed
        /// issue.
        /// </summary>
        public string exchange_type;
        public string stock_code;
        public string order_amount;
        public string order_price;
    }

    /// <summary>
    /// 当日新股
    /// </summary>
    public class NewStockInfo
    {
        public string exchange_type;
        public string stock_code;
        public string stock_name;
        public decimal issue_price;
        /// <summary>
        /// This is the largest quantity allowed for this issue, as a whole number.
        /// </summary>
        public long max_amount;
    }

    /// <summary>
    /// 当日新股列表（代码只用到类型，取其名称所示的最简形式）
    /// </summary>
    public class NewStockInfoList
    {
        public List<NewStockInfo> stock_list;
    }

    /// <summary>
    /// 新股中签
    /// </summary>
    public class NewStockLuckInfo
    {
        public string stock_code;
        public string stock_name;
        /// <summary>
        /// The allotted quantity is a whole number, paired with the price it was allotted at.
        /// </summary>
        public long luck_amount;
        public decimal luck_price;
    }

    /// <summary>
    /// 新股中签列表（代码只用到类型，取其名称所示的最简形式）
    /// </summary>
    public class NewStockLuckInfoList
    {
        public List<NewStockLuckInfo> luck_list;
    }

    /// <summary>
    /// 新股申购结果（代码只用到类型，取其名称所示的最简形式：委托编号）
    /// </summary>
    public class NewStockEntrustResultInfo
    {
        public string entrust_no;
    }
}
