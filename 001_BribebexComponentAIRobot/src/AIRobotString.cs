namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// 字符串常量
    /// </summary>
    public static class AIRobotString
    {
        /// <summary>
        /// 配置文件中的模块名与属性名
        /// </summary>
        public static class Config
        {
            /// <summary>
            /// 风控条件模块
            /// </summary>
            public const string RemoveRiskConfig = "type2";

            /// <summary>
            /// 勾选状态属性
            /// </summary>
            public const string Value = "check";
        }
    }
}
