/*
 * A WPF grid that polls the robot trading API for the positions held on QueryDate and shows them
 * as rows. A one-shot thread-pool timer drives the polling. Its callback hands QueryTask to the UI
 * dispatcher, and QueryTask runs the query, fills DataSource or QueryPrompt, then re-arms the
 * timer. The timer starts stopped, so nothing is queried until LoopTimer is called, for example
 * through RefreshCommand. Dispose ends the cycle by releasing the timer.
 */
using HSUCF.WPF.Core;
using IUV.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Bribebex.Engine.AIRobot;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// AI委托交易-持仓明细组件
    /// </summary>
    public class PositionDetailGrid : ComponentBase, IDisposable
    {
        /// <summary>
        /// Shared by LoopTimer, the constructor and Dispose; null after Dispose.
        /// </summary>
        private Timer timer;

        /// <summary>
        /// Passed unchanged as the first argument of every position query.
        /// </summary>
        private string strategyParam;

        /// <summary>
        /// 组件构造
        /// </summary>
        public PositionDetailGrid()
        {
            strategyParam = null;
            // Each grid has its own rows and starts on the day it is created.
            DataSource = new ObservableCollection<StrategyTradePositionViewModel>();
            QueryDate = DateTime.Now;

            timer?.Dispose();
            // Both due time and period are Timeout.Infinite, so the timer is created stopped and
            // fires only once LoopTimer arms it.
            timer = new Timer(Operation_Timer, null, Timeout.Infinite, Timeout.Infinite);
        }


        /// <summary>
        /// The constructor gives each instance its own collection.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(ObservableCollection<StrategyTradePositionViewModel>), typeof(PositionDetailGrid), new PropertyMetadata(new ObservableCollection<StrategyTradePositionViewModel>()));

        [Browsable(true)]
        [Description("DataSource")]
        public ObservableCollection<StrategyTradePositionViewModel> DataSource
        {
            get { return (ObservableCollection<StrategyTradePositionViewModel>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }
        /// <summary>
        /// Assigned in OnApplyTemplate; it is null until the template has been applied.
        /// </summary>
        public static readonly DependencyProperty RefreshCommandProperty = DependencyProperty.Register("RefreshCommand", typeof(System.Windows.Input.ICommand), typeof(PositionDetailGrid));

        [Description("刷新命令")]
        [Browsable(true)]
        public System.Windows.Input.ICommand RefreshCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(RefreshCommandProperty); }
            set { SetValue(RefreshCommandProperty, value); }
        }
        /// <summary>
        /// The default is captured once when the type is first used; the constructor sets each
        /// control to the day it is created.
        /// </summary>
        public static readonly DependencyProperty QueryDateProperty = DependencyProperty.Register("QueryDate", typeof(DateTime), typeof(PositionDetailGrid), new PropertyMetadata(DateTime.Now));

        [Description("查询时间")]
        [Browsable(true)]
        public DateTime QueryDate
        {
            get { return (DateTime)GetValue(QueryDateProperty); }
            set { SetValue(QueryDateProperty, value); }
        }

        /// <summary>
        /// Empty means no message; QueryTask sets it to an error or "no data" text and clears it
        /// after a successful query.
        /// </summary>
        public static readonly DependencyProperty QueryPromptProperty = DependencyProperty.Register("QueryPrompt", typeof(string), typeof(PositionDetailGrid), new PropertyMetadata(""));

        [Description("提示信息")]
        [Browsable(true)]
        public string QueryPrompt
        {
            get { return (string)GetValue(QueryPromptProperty); }
            set { SetValue(QueryPromptProperty, value); }
        }

        static PositionDetailGrid()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PositionDetailGrid), new FrameworkPropertyMetadata(typeof(PositionDetailGrid)));
        }

        /// <summary>
        /// 启动定时器。
        /// </summary>
        /// <param name="dueTime">延……毫秒后执行。</param>
        /// <remarks>
        /// 已经处于启动或者启动中间态的话，再次启动会重新计算时间。
        /// </remarks>
        public void LoopTimer(int dueTime = 30 * 1000)
        {
            // One-shot: the period is infinite, so each query must call this again to keep
            // polling. Calling it again resets the countdown, for example 1000 gives a query about
            // one second later. After Dispose the timer is null and nothing is armed.
            timer?.Change(dueTime, Timeout.Infinite);
        }

        /// <summary>
        /// 定时器回调
        /// </summary>
        private void Operation_Timer(object state)
        {
            // The timer calls back on a thread-pool thread. QueryTask sets dependency properties
            // and a bound collection, so it is queued onto the control's dispatcher thread instead
            // of running here.
            Dispatcher.BeginInvoke(new Action(QueryTask));
        }

        /// <summary>
        /// 控件加载完成后
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Each time the control is loaded, its rows are cleared (see
            // PositionDetailGrid_Loaded).
            this.Loaded += PositionDetailGrid_Loaded;

            // Refresh does not query at once; it re-arms the timer to fire in one second. After
            // that query, the cycle falls back to the default 30 seconds.
            RefreshCommand = new RelayCommand(() => LoopTimer(1000));
        }


        private void QueryTask()
        {
            //请求机器人的策略 委托交易的持仓信息
            AIRobotApiResult<StrategyTradePositionListInfo> apiResult = AIRobotStatic.Api.StrategyTradePositionInfoQry(strategyParam, QueryDate.ToString("yyyyMMdd"), 1);
            // A non-zero ErrorNo shows the error text with a prefix and keeps the previous rows.
            // It still re-arms the timer, so the query is retried in 30 seconds.
            if (apiResult.ErrorNo != 0)
            {
                QueryPrompt = "编码-" + apiResult.ErrorInfo;
                LoopTimer();
                return;
            }

            QueryPrompt = "";

            List<StrategyTradePositionInfo> data = apiResult.Result.positions;
            // A successful call with a null list keeps the previous rows, shows a "no data" prompt
            // and keeps polling.
            if (data==null)
            {
                QueryPrompt = "请求成功但是无数据";
                LoopTimer();
                return;
            }
            // Rows are rebuilt from scratch on every successful poll, so the grid always mirrors
            // the latest response and is never merged with older results.
            DataSource.Clear();
            int count = data.Count;
            StrategyTradePositionInfo info = null;
            StrategyTradePositionViewModel item = null;
            for (int i = 0; i < count; i++)
            {
                info = data[i];
                item = new StrategyTradePositionViewModel();
                item.cost_basis = info.cost_basis;
                item.current_amount = info.current_amount;
                item.enable_amount = info.enable_amount;
                item.hold_amount = info.hold_amount;
                item.income_balance = info.income_balance;
                item.last_price = info.last_price;
                item.market_value = info.market_value;
                // Only the time of day is kept, to the millisecond. For example, 9:30:05.25
                // becomes "09:30:05.250".
                item.position_time =info.position_time.ToString("HH:mm:ss.fff");
                item.stock_code = info.stock_code;
                item.stock_name = info.stock_name;
                DataSource.Add(item);
            }

            // Re-arming after a successful query keeps polling at the default 30-second interval;
            // without it, the grid would update only once.
            LoopTimer();
        }

        private void PositionDetailGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Clears rows left from an earlier load; new rows appear on the next timer-driven
            // query.
            DataSource.Clear();
        }
        /// <summary>
        /// 持仓明细信息显示模型。
        /// </summary>
        /// <remarks>
        /// 模型类内容需要与 StrategyTradePositionListInfo.positions 对象相对应。
        /// </remarks>
        public class StrategyTradePositionViewModel : ViewModelBase
        {
            public string position_time
            {
                get { return GetValue(() => position_time); }
                set { SetValue(() => position_time, value); }
            }

            public string stock_code
            {
                get { return GetValue(() => stock_code); }
                set { SetValue(() => stock_code, value); }
            }

            public string stock_name
            {
                get { return GetValue(() => stock_name); }
                set { SetValue(() => stock_name, value); }
            }

            public long current_amount
            {
                get { return GetValue(() => current_amount); }
                set { SetValue(() => current_amount, value); }
            }

            public long enable_amount
            {
                get { return GetValue(() => enable_amount); }
                set { SetValue(() => enable_amount, value); }
            }

            public long hold_amount
            {
                get { return GetValue(() => hold_amount); }
                set { SetValue(() => hold_amount, value); }
            }

            public decimal cost_basis
            {
                get { return GetValue(() => cost_basis); }
                set { SetValue(() => cost_basis, value); }
            }

            public decimal last_price
            {
                get { return GetValue(() => last_price); }
                set { SetValue(() => last_price, value); }
            }

            public decimal income_balance
            {
                get { return GetValue(() => income_balance); }
                set { SetValue(() => income_balance, value); }
            }

            public decimal market_value
            {
                get { return GetValue(() => market_value); }
                set { SetValue(() => market_value, value); }
            }
        }
        public void Dispose()
        {
            // Stops further callbacks, but a callback already queued on the dispatcher may still
            // run; it no longer re-arms the timer.
            timer?.Dispose();
            // Set to null so that later LoopTimer calls, and any second Dispose, do nothing
            // through the null-conditional operator.
            timer = null;
        }
    }
}
