/*
 * Holds one trade row for binding: separate Date and DateTitle strings, a direction value, and
 * amount, price, total and fee kept as preformatted strings. Every setter routes through
 * SetProperty, so an equal value raises nothing, and a changed one raises PropertyChanged with a
 * null name that WPF treats as a change to every property.
 */
using System.ComponentModel;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// 交易详情模型
    /// </summary>
    public class TradeDetailModel : ModelBase
    {
        private string date;
        private string dateTitle;
        private string time;
        private string stockCode;
        /// <summary>
        /// Compared with object.Equals like the string fields, so assigning an equal direction
        /// raises no notification.
        /// </summary>
        private EntrustDirection direction;
        private string amount;
        private string price;
        private string totalPrice;
        /// <summary>
        /// Unlike HoldingDetailModel.Fee, this fee is a string, so no numeric comparison or
        /// formatting happens here.
        /// </summary>
        private string fee;

        /// <summary>
        /// 获取或设置日期
        /// </summary>
        public string Date
        {
            get { return date; }
            set { SetProperty(ref date, value); }
        }
        /// <summary>
        /// 获取或设置日期标题
        /// </summary>
        public string DateTitle
        {
            get { return dateTitle; }
            set { SetProperty(ref dateTitle, value); }
        }
        /// <summary>
        /// 获取或设置时间
        /// </summary>
        public string Time
        {
            get { return time; }
            set { SetProperty(ref time, value); }
        }
        /// <summary>
        /// 获取或设置证券代码
        /// </summary>
        public string StockCode
        {
            get { return stockCode; }
            set { SetProperty(ref stockCode, value); }
        }
        /// <summary>
        /// 获取或设置买卖方向
        /// </summary>
        public EntrustDirection Direction
        {
            get { return direction; }
            set { SetProperty(ref direction, value); }
        }
        /// <summary>
        /// 获取或设置数量
        /// </summary>
        public string Amount
        {
            get { return amount; }
            set { SetProperty(ref amount, value); }
        }
        /// <summary>
        /// 获取或设置单价
        /// </summary>
        public string Price
        {
            get { return price; }
            set { SetProperty(ref price, value); }
        }
        /// <summary>
        /// 获取或设置总金额
        /// </summary>
        public string TotalPrice
        {
            get { return totalPrice; }
            // Stored on its own. Setting Amount or Price does not recompute it, so the caller must
            // keep the three values consistent.
            set { SetProperty(ref totalPrice, value); }
        }
        /// <summary>
        /// 获取或设置手续费
        /// </summary>
        public string Fee
        {
            get { return fee; }
            set { SetProperty(ref fee, value); }
        }
    }
}
