using System;
using System.ComponentModel;
using System.Windows;
using ICSharpCode.AvalonEdit;
using IUV.Core;
using Bribebex.Engine.AIRobot;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// 策略实时运行日志
    /// </summary>
    /// <remarks>
    /// 跟随交易面板（AIRobotPanel.AIRobotTrade）公布的交易编号，按位置定时查询日志并追加显示
    /// </remarks>
    [TemplatePart(Name = "PART_outLogView", Type = typeof(TextEditor))]
    public class StrategyTradeLogGrid : ComponentBase, IDisposable
    {
        #region 字段
        System.Threading.Timer loopTimer = null;
        /// <summary>
        /// 当前交易编号，null 表示没有运行中的交易
        /// </summary>
        private string mTradeId = null;
        /// <summary>
        /// 下次查询的日志位置
        /// </summary>
        private string mOffset = "0";
        private bool mDisposed = false;
        private TextEditor txtLogView;
        #endregion

        #region 依赖属性
        /// <summary>
        /// 查询提示信息依赖属性
        /// </summary>
        public static readonly DependencyProperty QueryPromptProperty =
            DependencyProperty.Register("QueryPrompt", typeof(string), typeof(StrategyTradeLogGrid), new PropertyMetadata(""));
        #endregion

        #region 构造
        static StrategyTradeLogGrid()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StrategyTradeLogGrid),
                new FrameworkPropertyMetadata(typeof(StrategyTradeLogGrid)));
        }

        /// <summary>
        /// 策略实时运行日志
        /// </summary>
        public StrategyTradeLogGrid()
        {
            // Created disarmed; a Trade notification with a trade id starts the polling.
            loopTimer = new System.Threading.Timer(loopTimer_TimeOutCallback, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            // Subscribed here and not in OnApplyTemplate: a tab's content gets its template only
            // when the tab is first shown, and the trade id is announced only when it changes.
            AIRobotContext.AddObserver(AIRobotPanel.AIRobotTrade, NotifyEvent);
        }
        #endregion

        #region 属性
        /// <summary>
        /// 查询提示信息
        /// </summary>
        [Description("提示信息")]
        [Browsable(true)]
        public string QueryPrompt
        {
            get { return (string)GetValue(QueryPromptProperty); }
            set { SetValue(QueryPromptProperty, value); }
        }
        #endregion

        #region 方法
        /// <summary>
        /// 时间循环器
        /// </summary>
        /// <param name="dueTime"></param>
        public void LoopTimer(int dueTime = 5 * 1000)
        {
            if (mDisposed)
            {
                return;
            }
            loopTimer.Change(dueTime, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// 停止定时器
        /// </summary>
        private void StopTimer()
        {
            if (mDisposed)
            {
                return;
            }
            loopTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// 定时器回调方法
        /// </summary>
        /// <param name="state"></param>
        private void loopTimer_TimeOutCallback(object state)
        {
            string tradeId = this.mTradeId;
            string offset = this.mOffset;
            if (tradeId == null)
            {
                return;
            }
            var ret = AIRobotStatic.Api.GetStrategyTradeLog(tradeId, offset);
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // A result for a trade that has since changed or stopped is dropped. One read from
                // an offset that was reset meanwhile is dropped and read again at once.
                if (mDisposed || tradeId != this.mTradeId)
                {
                    return;
                }
                if (offset != this.mOffset)
                {
                    this.LoopTimer(0);
                    return;
                }
                if (ret.ErrorNo != 0 || ret.Result == null)
                {
                    this.QueryPrompt = "查询出错：" + ret.ErrorInfo;
                    this.LoopTimer();
                    return;
                }
                this.QueryPrompt = "";
                // The offset moves on only once the text is shown, so nothing is skipped while the
                // template is not applied yet.
                if (this.txtLogView != null)
                {
                    if (!string.IsNullOrEmpty(ret.Result.offset))
                    {
                        this.mOffset = ret.Result.offset;
                    }
                    if (!string.IsNullOrEmpty(ret.Result.log_content))
                    {
                        this.txtLogView.AppendText(ret.Result.log_content);
                        this.txtLogView.ScrollToEnd();
                    }
                }
                // Re-armed only after the result is applied, so two queries never overlap.
                this.LoopTimer();
            }));
        }

        /// <summary>
        /// 交易面板消息：交易编号变化时从头查询新交易的日志，编号为 null 时停止
        /// </summary>
        private void NotifyEvent(AIRobotOperation operation, object e)
        {
            if (operation != AIRobotOperation.Trade)
            {
                return;
            }
            string tradeId = e as string;
            if (tradeId == this.mTradeId)
            {
                return;
            }
            this.mTradeId = tradeId;
            this.mOffset = "0";
            this.QueryPrompt = "";
            if (this.txtLogView != null)
            {
                this.txtLogView.Clear();
            }
            if (tradeId == null)
            {
                StopTimer();
            }
            else
            {
                LoopTimer(1000);
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            mDisposed = true;
            AIRobotContext.RemoveObserver(NotifyEvent);
            loopTimer.Dispose();
        }

        /// <summary>
        /// 模板加载时触发
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.txtLogView = GetTemplateChild("PART_outLogView") as TextEditor;
            // A new log view starts empty, so the log is read again from the beginning.
            this.mOffset = "0";
        }
        #endregion
    }
}
