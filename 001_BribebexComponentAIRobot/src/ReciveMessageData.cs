namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// 聊天消息交互数据
    /// 它是一个对象是因为，简化方便扩展 
    /// </summary>
    public class ReciveMessageData<T>
    {
        /// <summary>
        /// 元素类型
        /// </summary>
        public FactorElementType ElementType { get; set; }
        /// <summary>
        /// 显示的值
        /// </summary>
        public string ShowValue { get; set; }
        /// <summary>
        /// 获取或设置交互的实际数据
        /// </summary>
        public T Data { get; set; }
    }
}
