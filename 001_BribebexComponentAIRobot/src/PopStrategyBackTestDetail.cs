using System;
using System.Collections.Generic;
using System.Windows;
using HSUCF.WPF.Controls;
using Bribebex.Engine.AIRobot;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// 回测明细弹出窗口，承载一个 BacktestingDetail
    /// </summary>
    public class PopStrategyBackTestDetail : HsWindow
    {
        private BacktestingDetail m_Detail;
        private bool m_IsInited;

        /// <summary>
        /// 构造回测明细窗口
        /// </summary>
        /// <param name="hisInfo">历史回测信息，不为 null 时打开历史回测</param>
        /// <param name="detailInfo">策略因子明细，新回测时使用</param>
        /// <param name="type">回测类型</param>
        /// <param name="contentDetail">策略选择明细</param>
        /// <param name="date">历史回测的交易日</param>
        /// <param name="title">窗口标题</param>
        /// <param name="factorIdList">因子编号列表（分号分隔）</param>
        /// <param name="tradeParam">交易参数</param>
        public PopStrategyBackTestDetail(HisBackTestInfo hisInfo, StrategyFactorDetailInfo detailInfo, BackTestType type,
            List<ContentNameType> contentDetail, string[] date, string title, string factorIdList, List<TradeFactorKeyValue> tradeParam)
        {
            this.Title = title;
            m_Detail = new BacktestingDetail();
            this.Content = m_Detail;

            // The detail looks its parts up in OnApplyTemplate and its Init methods fill them, so
            // they run once the control is loaded, which is after its template is applied.
            m_Detail.Loaded += (sender, e) =>
            {
                if (m_IsInited)
                {
                    return;
                }
                m_IsInited = true;
                if (hisInfo != null)
                {
                    m_Detail.InitHisBacktestingDetail(hisInfo, type, contentDetail, date, factorIdList);
                }
                else
                {
                    m_Detail.InitBacktestingDetail(detailInfo, type, contentDetail, factorIdList, tradeParam);
                }
            };
            this.Closed += PopStrategyBackTestDetail_Closed;
        }

        /// <summary>
        /// 关闭时释放回测并从弹出窗口列表中移除
        /// </summary>
        private void PopStrategyBackTestDetail_Closed(object sender, EventArgs e)
        {
            m_Detail.UnInitBacktestingDetail();
            AIRobotContext.DelPopWindow(this);
        }
    }
}
