namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// 选股条件键（配置项 key，与 StrategyFactorDetailInfo.strategy 的字段同名）
    /// </summary>
    public static class AIRobotFilterConst
    {
        public const string pb_times_low = "pb_times_low";
        public const string pb_times_high = "pb_times_high";
        public const string pe_times_low = "pe_times_low";
        public const string pe_times_high = "pe_times_high";
        public const string total_value_low = "total_value_low";
        public const string total_value_high = "total_value_high";
        public const string dividend_ratio = "dividend_ratio";
        public const string transfer_ratio = "transfer_ratio";
        public const string growing_forecast = "growing_forecast";
        public const string float_value = "float_value";
        public const string naps = "naps";
        public const string roe = "roe";
        public const string circulation = "circulation";
        public const string circulation_low = "circulation_low";
    }
}
