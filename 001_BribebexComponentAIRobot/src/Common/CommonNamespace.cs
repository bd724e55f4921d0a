namespace Bribebex.Component.AIRobot.Common
{
    /// <summary>
    /// 命名空间 Bribebex.Component.AIRobot.Common 的占位类型（StrategyFundAllotTable 引用该命名空间，但其中的类型都由其他文件在根命名空间使用）
    /// </summary>
    internal static class CommonNamespace
    {
    }
}
