namespace Bribebex.Engine.AIRobot
{
    /// <summary>
    /// 策略运行状态
    /// </summary>
    public enum StrategyTradeStatus
    {
        /// <summary>
        /// 运行中
        /// </summary>
        Runing,

        /// <summary>
        /// 已停止
        /// </summary>
        Stop,

        /// <summary>
        /// 已删除
        /// </summary>
        Delete
    }
}
