/*
 * Shows one day's strategy trade orders in a templated WPF control and keeps them current by
 * polling. A one-shot thread-pool timer, armed through LoopTimer, hands each tick to the
 * Dispatcher. There BeginLoadData queries the API for QueryDate, reports problems in QueryPrompt,
 * rebuilds DataSource from the returned orders and re-arms the timer. Every load path ends by
 * re-arming, so polling continues until Dispose clears the timer. RefreshCommand, created once the
 * template is applied, shortens the next wait to one second.
 */
using HSUCF.WPF.Core;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using IUV.Core;
using Bribebex.Engine.AIRobot;
namespace Bribebex.Component.AIRobot
{
    public class EntrustDetailGrid : ComponentBase, IDisposable
    {
        /// <summary>
        /// One-shot timer shared by LoopTimer, Callback and Dispose; it is null after Dispose, so
        /// every later LoopTimer call does nothing.
        /// </summary>
        System.Threading.Timer _timer;

        /// <summary>
        /// Passed as the user argument of the order query; this class only ever assigns null to it.
        /// </summary>
        private string UserId = null;


        /// <summary>
        /// One display row, copied field by field from a server order, with the entry time already
        /// reduced to a time-of-day string.
        /// </summary>
        public class StrategyTradeEntrustViewModel : ViewModelBase
        {
            public string entrust_no
            {
                get
                {
                    return GetValue<string>(() => entrust_no);
                }
                set
                {
                    SetValue(() => entrust_no, value);
                }
            }
            public string entrust_time
            {
                get
                {
                    return GetValue<string>(() => entrust_time);
                }
                set
                {
                    SetValue(() => entrust_time, value);
                }
            }
            public string stock_code
            {
                get
                {
                    return GetValue<string>(() => stock_code);
                }
                set
                {
                    SetValue(() => stock_code, value);
                }
            }
            public string stock_name
            {
                get
                {
                    return GetValue<string>(() => stock_name);
                }
                set
                {
                    SetValue(() => stock_name, value);
                }
            }
            public string order_direction
            {
                get
                {
                    return GetValue<string>(() => order_direction);
                }
                set
                {
                    SetValue(() => order_direction, value);
                }
            }
            public long order_amount
            {
                get
                {
                    return GetValue<long>(() => order_amount);
                }
                set
                {
                    SetValue(() => order_amount, value);
                }
            }
            public decimal order_price
            {
                get
                {
                    return GetValue<decimal>(() => order_price);
                }
                set
                {
                    SetValue(() => order_price, value);
                }
            }
            public string order_status
            {
                get
                {
                    return GetValue<string>(() => order_status);
                }
                set
                {
                    SetValue(() => order_status, value);
                }
            }

        }


        /// <summary>
        /// Typed as ObservableCollection so that the Clear and Add calls in BeginLoadData raise
        /// collection change notifications that a bound grid can follow.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(ObservableCollection<StrategyTradeEntrustViewModel>), typeof(EntrustDetailGrid), new PropertyMetadata(new ObservableCollection<StrategyTradeEntrustViewModel>()));

        /// <summary>
        /// DataSource
        /// </summary>
        [Browsable(true)]
        [Description("DataSource")]
        public ObservableCollection<StrategyTradeEntrustViewModel> DataSource
        {
            get
            {
                return (ObservableCollection<StrategyTradeEntrustViewModel>)GetValue(DataSourceProperty);
            }
            set
            {
                SetValue(DataSourceProperty, value);
            }
        }


        /// <summary>
        /// Assigned in OnApplyTemplate, so it stays null until the control's template has been
        /// applied.
        /// </summary>
        public static readonly DependencyProperty RefreshCommandProperty = DependencyProperty.Register("RefreshCommand", typeof(ICommand), typeof(EntrustDetailGrid));

        /// <summary>
        /// 刷新命令
        /// </summary>
        [Browsable(true)]
        [Description("刷新命令")]
        public ICommand RefreshCommand
        {
            get
            {
                return (ICommand)GetValue(RefreshCommandProperty);
            }
            set
            {
                SetValue(RefreshCommandProperty, value);
            }
        }

        /// <summary>
        /// DateTime.Now in this metadata is evaluated once, when the property is registered. Loads
        /// format the value as yyyyMMdd, so only its date part reaches the query.
        /// </summary>
        public static readonly DependencyProperty QueryDateProperty = DependencyProperty.Register("QueryDate", typeof(System.DateTime), typeof(EntrustDetailGrid), new PropertyMetadata(DateTime.Now));

        /// <summary>
        /// 查询时间
        /// </summary>
        [Browsable(true)]
        [Description("查询时间")]
        public System.DateTime QueryDate
        {
            get
            {
                return (System.DateTime)GetValue(QueryDateProperty);
            }
            set
            {
                SetValue(QueryDateProperty, value);
            }

        }

        /// <summary>
        /// Empty after a load that returned orders; otherwise holds the error text or the
        /// empty-result message set by BeginLoadData.
        /// </summary>
        public static readonly DependencyProperty QueryPromptProperty = DependencyProperty.Register("QueryPrompt", typeof(string), typeof(EntrustDetailGrid), new PropertyMetadata(""));

        /// <summary>
        /// 提示信息
        /// </summary>
        [Browsable(true)]
        [Description("提示信息")]
        public string QueryPrompt
        {
            get
            {
                return (string)GetValue(QueryPromptProperty);
            }
            set
            {
                SetValue(QueryPromptProperty, value);
            }

        }


        static EntrustDetailGrid()
        {

            // Makes WPF look up the default style, and with it the template, keyed by this type
            // rather than by ComponentBase.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EntrustDetailGrid), new FrameworkPropertyMetadata(typeof(EntrustDetailGrid)));
        }

        public EntrustDetailGrid()
        {

            UserId = null;
            // Each grid has its own rows and starts on the day it is created.
            DataSource = new ObservableCollection<StrategyTradeEntrustViewModel>();
            QueryDate = DateTime.Now;

            // On a new instance _timer is still null, so this call does nothing.
            _timer?.Dispose();
            // The timer starts disarmed (due time and period Infinite) and only ever fires once per
            // arming; LoopTimer re-arms it, so no polling happens until something calls LoopTimer.
            _timer = new System.Threading.Timer(new System.Threading.TimerCallback(Callback), null, dueTime: System.Threading.Timeout.Infinite, period: System.Threading.Timeout.Infinite);

        }

        /// <summary>
        /// Schedules one load after dueTime milliseconds with no repeat period. Calling it again
        /// replaces any pending due time, so a 1000 ms request overrides a pending 30000 ms wait
        /// and vice versa. After Dispose the timer is null and nothing is armed.
        /// </summary>
        public void LoopTimer(int dueTime = 30000)
        {
            // With the default, a load that finishes at time T starts again near T+30 s, so the
            // spacing is measured from the end of each load rather than fixed.
            _timer?.Change(dueTime: dueTime, period: System.Threading.Timeout.Infinite);
        }

        private void Callback(object state)
        {
            // The timer fires on a thread-pool thread. BeginInvoke queues the load on the
            // control's UI thread, where the dependency properties and the bound collection can be
            // changed, and returns without waiting.
            this.Dispatcher.BeginInvoke(new Action(BeginLoadData));
        }

        /// <summary>
        /// Stops further timer callbacks; a load already queued on the Dispatcher can still run,
        /// but no longer re-arms the timer.
        /// </summary>
        public void Dispose()
        {
            _timer?.Dispose();
            _timer = null;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Entering the visual tree empties the rows, so no orders are shown until the next
            // load fills them again.
            this.Loaded += delegate { DataSource.Clear(); };

            // Refresh asks for a one-second wait instead of 30. Pressing it 5 s into a 30 s wait
            // cancels that wait, and the load runs about 1 s later.
            RefreshCommand = new RelayCommand(() => { LoopTimer(1000); });

        }

        private void BeginLoadData()
        {
            // QueryDate is sent as an eight-digit year-month-day string. The result is checked on
            // this thread as soon as the call returns.
            var o = AIRobotStatic.Api.StrategyTradeEntrustInfoQry(UserId, QueryDate.ToString("yyyyMMdd"), 1);

            // A nonzero ErrorNo leaves the rows from the previous load in place and shows the
            // server's error text after the fixed failure prefix.
            if (o.ErrorNo != 0) {
                this.QueryPrompt = "加载数据失败:" + o.ErrorInfo;
                //开始轮询
                LoopTimer();
                return;
            }
            // A successful call clears any earlier prompt before the order list is examined.
            this.QueryPrompt = "";

            var list = o.Result.orders;
            // A null order list is reported as empty; a list with zero items shows no message and
            // empties the grid.
            if (list == null)
            {
                this.QueryPrompt = "结果集为空!";
                //开始轮询
                LoopTimer();
                return;
            }

            // Each answer holds the day's full list, so it replaces the rows shown.
            DataSource.Clear();
            // Each server order becomes a new row object, so the grid holds only the copied field
            // values.
            int _count = list.Count;
            StrategyTradeEntrustInfo _item = null;
            StrategyTradeEntrustViewModel _model = null;
            for (int i = 0; i < _count; i++)
            {
                _item = list[i];

                _model = new StrategyTradeEntrustViewModel();

                _model.entrust_no = _item.entrust_no;
                // Only the time of day is kept, in 24-hour hours:minutes:seconds form.
                _model.entrust_time = _item.entrust_time.ToString("HH:mm:ss");
                _model.order_amount = _item.order_amount;
                _model.order_direction = _item.order_direction;
                _model.order_price = _item.order_price;
                _model.order_status = _item.order_status;
                _model.stock_code = _item.stock_code;
                // Every field except entrust_time is copied unchanged, including a null name or
                // code.
                _model.stock_name = _item.stock_name;

                // Rows are added in the order the server returned them.
                DataSource.Add(_model);


            }
            //开始轮询
            LoopTimer();
        }
    }
}
