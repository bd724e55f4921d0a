namespace Bribebex.Engine.AIRobot
{
    /// <summary>
    /// 回测类型
    /// </summary>
    public enum BackTestType
    {
        /// <summary>
        /// 无回测
        /// </summary>
        None,

        /// <summary>
        /// 因子信息回测
        /// </summary>
        FactorBackTest,

        /// <summary>
        /// 因子选股
        /// </summary>
        FactorStockChoose,

        /// <summary>
        /// 策略信号回测
        /// </summary>
        StrategyBackTest,

        /// <summary>
        /// 策略选股
        /// </summary>
        StrategyStockChoose
    }
}
