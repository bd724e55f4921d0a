namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// 配置文件中的模块名与属性名
    /// </summary>
    public static class AIRobotConfigConst
    {
        /// <summary>
        /// 选股条件模块
        /// </summary>
        public const string StrategyElementConfig = "type1";

        /// <summary>
        /// 勾选状态属性
        /// </summary>
        public const string ItemAttribute_Check = "check";
    }
}
