using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using HSUCF.WPF.Controls;
using HSUCF.WPF.Core;
using IUV.Core;
using Bribebex.Engine.AIRobot;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// 新股统购
    /// </summary>
    /// <remarks>
    /// 查询当日新股与中签结果，勾选新股后申购
    /// </remarks>
    public class NewStockDetailGrid : ComponentBase, IDisposable
    {
        #region 字段
        System.Threading.Timer loopTimer = null;
        private bool mDisposed = false;
        #endregion

        #region 依赖属性

        /// <summary>
        /// 当日新股数据源依赖属性
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(ObservableCollection<NewStockViewModel>),
            typeof(NewStockDetailGrid), new PropertyMetadata(null));

        /// <summary>
        /// 中签结果数据源依赖属性
        /// </summary>
        public static readonly DependencyProperty LuckDataSourceProperty =
            DependencyProperty.Register("LuckDataSource", typeof(ObservableCollection<NewStockLuckViewModel>),
            typeof(NewStockDetailGrid), new PropertyMetadata(null));

        /// <summary>
        /// 刷新命令依赖属性
        /// </summary>
        public static readonly DependencyProperty RefreshCommandProperty =
            DependencyProperty.Register("RefreshCommand", typeof(ICommand), typeof(NewStockDetailGrid));

        /// <summary>
        /// 申购命令依赖属性
        /// </summary>
        public static readonly DependencyProperty EntrustCommandProperty =
            DependencyProperty.Register("EntrustCommand", typeof(ICommand), typeof(NewStockDetailGrid));

        /// <summary>
        /// 查询提示信息依赖属性
        /// </summary>
        public static readonly DependencyProperty QueryPromptProperty =
            DependencyProperty.Register("QueryPrompt", typeof(string), typeof(NewStockDetailGrid), new PropertyMetadata(""));
        #endregion

        #region 构造
        static NewStockDetailGrid()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NewStockDetailGrid),
                new FrameworkPropertyMetadata(typeof(NewStockDetailGrid)));
        }

        /// <summary>
        /// 新股统购
        /// </summary>
        public NewStockDetailGrid()
        {
            // Each instance has its own collections, unlike a shared metadata default.
            DataSource = new ObservableCollection<NewStockViewModel>();
            LuckDataSource = new ObservableCollection<NewStockLuckViewModel>();
            // Created disarmed; each query is started once by LoopTimer and is not repeated.
            loopTimer = new System.Threading.Timer(loopTimer_TimeOutCallback, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
        }
        #endregion

        #region 属性

        /// <summary>
        /// 当日新股
        /// </summary>
        [Description("DataSource")]
        [Browsable(true)]
        public ObservableCollection<NewStockViewModel> DataSource
        {
            get { return (ObservableCollection<NewStockViewModel>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// 中签结果
        /// </summary>
        [Description("LuckDataSource")]
        [Browsable(true)]
        public ObservableCollection<NewStockLuckViewModel> LuckDataSource
        {
            get { return (ObservableCollection<NewStockLuckViewModel>)GetValue(LuckDataSourceProperty); }
            set { SetValue(LuckDataSourceProperty, value); }
        }

        /// <summary>
        /// 刷新命令
        /// </summary>
        [Description("刷新命令")]
        [Browsable(true)]
        public ICommand RefreshCommand
        {
            get { return (ICommand)GetValue(RefreshCommandProperty); }
            set { SetValue(RefreshCommandProperty, value); }
        }

        /// <summary>
        /// 申购命令（申购全部勾选的新股）
        /// </summary>
        [Description("申购命令")]
        [Browsable(true)]
        public ICommand EntrustCommand
        {
            get { return (ICommand)GetValue(EntrustCommandProperty); }
            set { SetValue(EntrustCommandProperty, value); }
        }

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
        /// 启动一次查询
        /// </summary>
        /// <param name="dueTime"></param>
        public void LoopTimer(int dueTime = 1000)
        {
            if (mDisposed)
            {
                return;
            }
            loopTimer.Change(dueTime, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// 定时器回调方法：查询当日新股与中签结果
        /// </summary>
        /// <param name="state"></param>
        private void loopTimer_TimeOutCallback(object state)
        {
            // Both queries run on a thread-pool thread; the rows are applied on the UI thread.
            var stockRet = AIRobotStatic.Api.GetNewStockInfo();
            var luckRet = AIRobotStatic.Api.GetNewStockLuckInfo();
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (mDisposed)
                {
                    return;
                }
                string prompt = "";
                this.DataSource.Clear();
                if (stockRet.ErrorNo != 0)
                {
                    prompt = "新股查询出错：" + stockRet.ErrorInfo;
                }
                else if (stockRet.Result != null && stockRet.Result.stock_list != null)
                {
                    foreach (NewStockInfo item in stockRet.Result.stock_list)
                    {
                        this.DataSource.Add(new NewStockViewModel()
                        {
                            IsChecked = false,
                            exchange_type = item.exchange_type,
                            stock_code = item.stock_code,
                            stock_name = item.stock_name,
                            issue_price = item.issue_price,
                            max_amount = item.max_amount,
                            order_amount = item.max_amount
                        });
                    }
                }

                this.LuckDataSource.Clear();
                if (luckRet.ErrorNo != 0)
                {
                    prompt = prompt + (prompt == "" ? "" : "；") + "中签查询出错：" + luckRet.ErrorInfo;
                }
                else if (luckRet.Result != null && luckRet.Result.luck_list != null)
                {
                    foreach (NewStockLuckInfo item in luckRet.Result.luck_list)
                    {
                        this.LuckDataSource.Add(new NewStockLuckViewModel()
                        {
                            stock_code = item.stock_code,
                            stock_name = item.stock_name,
                            luck_amount = item.luck_amount,
                            luck_price = item.luck_price
                        });
                    }
                }

                if (prompt == "" && this.DataSource.Count == 0)
                {
                    prompt = "今日无新股";
                }
                this.QueryPrompt = prompt;
            }));
        }

        /// <summary>
        /// 申购全部勾选的新股，每只一行结果
        /// </summary>
        private void EntrustCommand_Click()
        {
            List<NewStockViewModel> list = new List<NewStockViewModel>();
            foreach (NewStockViewModel vm in DataSource)
            {
                if (vm.IsChecked)
                {
                    list.Add(vm);
                }
            }
            if (list.Count == 0)
            {
                HsMessageBox.Show("请先选择要申购的新股", "消息");
                return;
            }
            if (HsMessageBox.Show("确定申购选中的新股?", "消息", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
            {
                return;
            }

            string strResult = null;
            foreach (NewStockViewModel vm in list)
            {
                NewStockEntrustInfo info = new NewStockEntrustInfo()
                {
                    exchange_type = vm.exchange_type,
                    stock_code = vm.stock_code,
                    order_amount = vm.order_amount.ToString(),
                    order_price = vm.issue_price.ToString()
                };
                AIRobotApiResult<NewStockEntrustResultInfo> ret = AIRobotStatic.Api.EntrustNewStock(info);
                if (ret.ErrorNo == 0)
                {
                    strResult = strResult + "证券代码：" + vm.stock_code + "，申购成功，委托编号：" + (ret.Result == null ? "" : ret.Result.entrust_no) + "\r\n";
                }
                else
                {
                    strResult = strResult + "证券代码：" + vm.stock_code + "，接口返回：" + ret.ErrorInfo + "；申购失败\r\n";
                }
            }
            HsMessageBox.Show(strResult, "消息");
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            mDisposed = true;
            loopTimer.Dispose();
        }

        /// <summary>
        /// 模板加载时触发
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            RefreshCommand = new RelayCommand(() => LoopTimer(1000));
            EntrustCommand = new RelayCommand(EntrustCommand_Click);
            // The lists are loaded once when the template is applied; later loads come from the
            // refresh command.
            LoopTimer(1000);
        }
        #endregion

        #region 视图模型
        /// <summary>
        /// 当日新股
        /// </summary>
        public class NewStockViewModel : ViewModelBase
        {
            /// <summary>
            /// 是否勾选申购
            /// </summary>
            public bool IsChecked { get { return GetValue(() => IsChecked); } set { SetValue(() => IsChecked, value); } }

            /// <summary>
            /// 交易类别
            /// </summary>
            public string exchange_type { get { return GetValue(() => exchange_type); } set { SetValue(() => exchange_type, value); } }

            /// <summary>
            /// 证券代码
            /// </summary>
            public string stock_code { get { return GetValue(() => stock_code); } set { SetValue(() => stock_code, value); } }

            /// <summary>
            /// 证券名称
            /// </summary>
            public string stock_name { get { return GetValue(() => stock_name); } set { SetValue(() => stock_name, value); } }

            /// <summary>
            /// 发行价
            /// </summary>
            public decimal issue_price { get { return GetValue(() => issue_price); } set { SetValue(() => issue_price, value); } }

            /// <summary>
            /// 申购上限
            /// </summary>
            public long max_amount { get { return GetValue(() => max_amount); } set { SetValue(() => max_amount, value); } }

            /// <summary>
            /// 申购数量（默认为申购上限）
            /// </summary>
            public long order_amount { get { return GetValue(() => order_amount); } set { SetValue(() => order_amount, value); } }
        }

        /// <summary>
        /// 新股中签
        /// </summary>
        public class NewStockLuckViewModel : ViewModelBase
        {
            /// <summary>
            /// 证券代码
            /// </summary>
            public string stock_code { get { return GetValue(() => stock_code); } set { SetValue(() => stock_code, value); } }

            /// <summary>
            /// 证券名称
            /// </summary>
            public string stock_name { get { return GetValue(() => stock_name); } set { SetValue(() => stock_name, value); } }

            /// <summary>
            /// 中签数量
            /// </summary>
            public long luck_amount { get { return GetValue(() => luck_amount); } set { SetValue(() => luck_amount, value); } }

            /// <summary>
            /// 中签价格
            /// </summary>
            public decimal luck_price { get { return GetValue(() => luck_price); } set { SetValue(() => luck_price, value); } }
        }
        #endregion
    }
}
