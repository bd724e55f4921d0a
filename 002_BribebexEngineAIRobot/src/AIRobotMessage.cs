using System;
using System.Collections.Generic;

namespace Bribebex.Engine.AIRobot
{
    /// <summary>
    /// 回测消息（进度、普通日志、错误日志）
    /// </summary>
    public class AIRobotMessage : EventArgs
    {
        public string Time;

        public string Content;

        /// <summary>
        /// 是否为最后一批日志
        /// </summary>
        public bool IsOver;
    }

    /// <summary>
    /// 回测结果消息
    /// </summary>
    public class AIRobotResultMessage : EventArgs
    {
        /// <summary>
        /// 回测是否结束
        /// </summary>
        public bool IsEnd;

        /// <summary>
        /// 本次回测至今的全部明细
        /// </summary>
        public List<BackTestDetailInfo> Details;

        /// <summary>
        /// 本次查询新增的明细
        /// </summary>
        public List<BackTestDetailInfo> AddDetails;
    }

    /// <summary>
    /// 选股结果消息
    /// </summary>
    public class StockChooseMessage : EventArgs
    {
        public BackTestType ResultType;

        public int ResultNo;

        public string ResultInfo;
    }
}
