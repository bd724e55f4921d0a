namespace Bribebex.Engine.AIRobot
{
    /// <summary>
    /// 价格参考
    /// </summary>
    public enum PriceRefer
    {
        /// <summary>
        /// 最高价格
        /// </summary>
        high,

        /// <summary>
        /// 最低价格
        /// </summary>
        low,

        /// <summary>
        /// 开盘价格
        /// </summary>
        open,

        /// <summary>
        /// 收盘价格
        /// </summary>
        close,

        /// <summary>
        /// 最新价格
        /// </summary>
        lastprice,

        /// <summary>
        /// 自定义价格
        /// </summary>
        custom = 9
    }
}
