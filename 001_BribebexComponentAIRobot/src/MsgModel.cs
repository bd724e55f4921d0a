namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// 历史查询请求（AIRobotPanel.AITradeQuery / QueryHis 的消息内容）
    /// </summary>
    public class MsgModel
    {
        /// <summary>
        /// 查询日期
        /// </summary>
        public int nDate { get; set; }

        /// <summary>
        /// 查询类型
        /// </summary>
        public string strType { get; set; }
    }
}
