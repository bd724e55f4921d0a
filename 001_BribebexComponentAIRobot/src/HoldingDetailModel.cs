/*
 * Holds one position row for data binding. Each setter goes through ModelBase.SetProperty, which
 * stores the value and raises PropertyChanged only when object.Equals reports a difference. No
 * property name is passed, so the event carries a null name, and WPF bindings treat that as every
 * property of the row having changed. All fields except Fee are kept as strings, so any number
 * formatting has to happen before assignment; nothing is parsed or validated here.
 */
using System.ComponentModel;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// 持仓明细模型
    /// </summary>
    public class HoldingDetailModel : ModelBase
    {
        /// <summary>
        /// Null until first set. Assigning an equal string again raises no notification.
        /// </summary>
        private string date;
        private string time;
        private string stockCode;
        private string lastPrice;
        private string holding;
        private string openAvgPrice;
        private string marketValue;
        private string accumulatedEarning;
        /// <summary>
        /// Compared by value in SetProperty. Assigning 1.00m after 1.0m counts as unchanged, so the
        /// stored scale stays 1.0 and a bound display keeps showing "1.0".
        /// </summary>
        private decimal fee;

        /// <summary>
        /// 获取或设置日期
        /// </summary>
        public string Date
        {
            get { return date; }
            set { SetProperty(ref date, value); }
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
        /// 获取或设置最新价
        /// </summary>
        public string LastPrice
        {
            get { return lastPrice; }
            set { SetProperty(ref lastPrice, value); }
        }
        /// <summary>
        /// 获取或设置持有数量
        /// </summary>
        public string Holding
        {
            get { return holding; }
            set { SetProperty(ref holding, value); }
        }
        /// <summary>
        /// 获取或设置开仓均价
        /// </summary>
        public string OpenAvgPrice
        {
            get { return openAvgPrice; }
            set { SetProperty(ref openAvgPrice, value); }
        }
        /// <summary>
        /// 获取或设置总市值
        /// </summary>
        public string MarketValue
        {
            get { return marketValue; }
            set { SetProperty(ref marketValue, value); }
        }
        /// <summary>
        /// 获取或设置累计收益
        /// </summary>
        public string AccumulatedEarning
        {
            get { return accumulatedEarning; }
            set { SetProperty(ref accumulatedEarning, value); }
        }
        /// <summary>
        /// 获取或设置手续费
        /// </summary>
        public decimal Fee
        {
            get { return fee; }
            set { SetProperty(ref fee, value); }
        }
    }
}
