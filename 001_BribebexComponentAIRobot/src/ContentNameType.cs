namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// 交给回测窗口的一条策略内容
    /// </summary>
    public class ContentNameType
    {
        /// <summary>
        /// 所属因子编号
        /// </summary>
        public string contentFactorId { get; set; }

        /// <summary>
        /// 内容名称
        /// </summary>
        public string contentName { get; set; }

        /// <summary>
        /// 内容类型（"News" 为模型，"exChang" 为策略组合中的其他对象）
        /// </summary>
        public string contentType { get; set; }
    }
}
