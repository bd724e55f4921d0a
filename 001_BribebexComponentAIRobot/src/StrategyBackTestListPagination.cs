/*
 * Loads one page at a time of backtest history records from AIRobotStatic.Api into a templated
 * control that holds a data grid and a pagination bar, and provides commands to refresh the list,
 * delete checked rows, open a detail window and rename a record. OnApplyTemplate finds the
 * template parts, runs the first query and then creates the four commands. QueryData fetches the
 * current page on a background thread and rebuilds DataSource on the dispatcher. The IsQuery flag
 * is shared with the click command and stops a new query or detail request from starting while one
 * is running. Each record becomes a HisBackTestViewModel whose ID continues the numbering across
 * pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using HSUCF.WPF.Controls;
using HSUCF.WPF.Core;
using IUV.Core;
using Bribebex.Engine.AIRobot;
using System.Windows.Documents;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// OnApplyTemplate looks these parts up by exact name, and the grid uses "Part_" casing rather
    /// than "PART_", so the strings there and in the template must match character for character.
    /// </summary>
    [TemplatePart(Name = "PART_Pagination", Type = typeof(HsPagination))]
    [TemplatePart(Name = "Part_DataGrid", Type = typeof(HsDataGrid))]
    public class StrategyBackTestListPagination : IUV.Core.ComponentBase
    {
        #region 依赖属性

        /// <summary>
        /// 数据源
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty
            = DependencyProperty.Register("DataSource", typeof(ObservableCollection<HisBackTestViewModel>), typeof(StrategyBackTestListPagination),
            new PropertyMetadata(new ObservableCollection<HisBackTestViewModel>()));
        /// <summary>
        /// 数据源
        /// </summary>
        [Browsable(true), Description("DataSource")]
        public ObservableCollection<HisBackTestViewModel> DataSource
        {
            get { return (ObservableCollection<HisBackTestViewModel>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// 刷新命令
        /// </summary>
        public static readonly DependencyProperty RefreshCommandProperty =
            DependencyProperty.Register("RefreshCommand",
            typeof(System.Windows.Input.ICommand),
            typeof(StrategyBackTestListPagination));

        /// <summary>
        /// 刷新命令
        /// </summary>
        [Description("刷新命令"), Browsable(true)]
        public System.Windows.Input.ICommand RefreshCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(RefreshCommandProperty); }
            set { SetValue(RefreshCommandProperty, value); }
        }

        /// <summary>
        /// 删除命令
        /// </summary>
        public static readonly DependencyProperty DeleteCommandProperty =
            DependencyProperty.Register("DeleteCommand",
            typeof(System.Windows.Input.ICommand),
            typeof(StrategyBackTestListPagination));
        /// <summary>
        ///删除命令
        /// </summary>
        [Description("删除命令"), Browsable(true)]
        public System.Windows.Input.ICommand DeleteCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(DeleteCommandProperty); }
            set { SetValue(DeleteCommandProperty, value); }
        }

        /// <summary>
        /// ClickCommand
        /// </summary>
        public static readonly DependencyProperty ClickCommandProperty
            = DependencyProperty.Register("ClickCommand", typeof(ICommand), typeof(StrategyBackTestListPagination));

        /// <summary>
        /// ClickCommand
        /// </summary>
        [Browsable(true), Description("ClickCommand")]
        public ICommand ClickCommand
        {
            get { return (ICommand)GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }

        /// <summary>
        /// OpenCommand
        /// </summary>
        public static readonly DependencyProperty OpenCommandProperty
            = DependencyProperty.Register("OpenCommand", typeof(ICommand), typeof(StrategyBackTestListPagination));
        /// <summary>
        /// OpenCommand
        /// </summary>
        [Browsable(true), Description("OpenCommand")]
        public ICommand OpenCommand
        {
            get { return (ICommand)GetValue(OpenCommandProperty); }
            set { SetValue(OpenCommandProperty, value); }
        }

        /// <summary>
        /// 提示信息
        /// </summary>       
        public static readonly DependencyProperty QueryPromptProperty
           = DependencyProperty.Register("QueryPrompt", typeof(string), typeof(StrategyBackTestListPagination),
           new PropertyMetadata(""));
        /// <summary>
        /// 提示信息
        /// </summary>
        [Browsable(true), Description("提示信息")]
        public string QueryPrompt
        {
            get { return (string)GetValue(QueryPromptProperty); }
            set { SetValue(QueryPromptProperty, value); }
        }
        #endregion 依赖属性

        static StrategyBackTestListPagination()
        {
            // Points the default style key at this type so the control takes its template from the
            // theme resources; without a template, the part lookups in OnApplyTemplate return
            // null.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StrategyBackTestListPagination), new FrameworkPropertyMetadata(typeof(StrategyBackTestListPagination)));
        }

        public StrategyBackTestListPagination()
        {
            // Replaces the shared metadata default, so rows this control adds never appear in
            // another instance's DataSource.
            DataSource = new ObservableCollection<HisBackTestViewModel>();
        }

        /// <summary>
        /// True while a list query is in flight or while the click command is loading a detail;
        /// QueryData and ClickCommand both return at once when it is set.
        /// </summary>
        private bool IsQuery = false;
        /// <summary>
        /// Both fields are filled in OnApplyTemplate and stay null if the template lacks the named
        /// part.
        /// </summary>
        HsPagination paginations;
        HsDataGrid datagrid;

        /// <summary>
        /// 模板加载完成
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            //行索引
            datagrid = GetTemplateChild("Part_DataGrid") as HsDataGrid;
            if (datagrid != null)
            {
                // The header shows the 1-based position within the grid, so the third row shows 3
                // on every page, unlike ID, which adds the page offset.
                datagrid.LoadingRow += (a, e) => e.Row.Header = e.Row.GetIndex() + 1;
            }

            //分页
            paginations = GetTemplateChild("PART_Pagination") as HsPagination;
            if (paginations != null)
            {
                // The page size is fixed at 50 and its selector is hidden. QueryData sends only
                // the page index to the API and computes row numbers from this PageSize, so both
                // rely on pages of 50.
                paginations.PageSizeVisibility = false;
                paginations.PageSize = 50;
                paginations.CurrentPageIndex = 1;
                // Starts at zero and is replaced with total_bars after each query that returns
                // rows.
                paginations.RecordCount = 0;
                // Both events call QueryData, which reads CurrentPageIndex at the moment of the
                // call, so a page change loads the newly selected page.
                paginations.RefreshButtonClick += (a, e) => { QueryData(); };
                paginations.PageIndexChanged += (a, e) => { QueryData(); };
            }

            // The first load runs as soon as the template is applied, before the commands below
            // exist.
            QueryData();

            //刷新命令
            RefreshCommand = new RelayCommand(() =>
            {
                QueryData();
            });

            //删除命令
            DeleteCommand = new RelayCommand(() =>
            {
                // This pass only decides whether anything is checked; nothing is deleted until the
                // user confirms.
                var IsSelect = false;
                foreach (var ret in this.DataSource)
                {
                    if (ret.IsChecked)
                    {
                        IsSelect = true;
                    }
                }

                if (!IsSelect)
                {
                    // With no checked row, only this message appears and the list is not reloaded.
                    HSUCF.WPF.Controls.HsMessageBox.Show("请选择要删除的项", "智能机器人");
                    return;
                }

                // Any answer other than OK leaves every record in place.
                if (HsMessageBox.Show("确认删除回测结果吗,删除后无法恢复", "智能机器人", 
                    MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                {
                    return;
                }

                foreach (var ret in this.DataSource)
                {
                    if (ret.IsChecked)
                    {
                        // For each checked record, StrategyBackTestEnd is started on its own
                        // thread and is not waited for, while DelStrategyId runs synchronously on
                        // the UI thread straight afterwards.
                        var thread = new System.Threading.Thread(() =>
                        {
                            AIRobotStatic.Api.StrategyBackTestEnd(ret.backtest_id);
                        });
                        thread.Start();

                        AIRobotStatic.Api.DelStrategyId(ret.backtest_id);
                    }
                }

                // Reloads the current page so that deleted rows drop out; if a query is already
                // running, QueryData returns without reloading.
                QueryData();
            });

            //ClickCommand命令
            ClickCommand = new RelayCommand<HisBackTestViewModel>(vm =>
            {
                // The limit on open detail windows is checked first; AIRobotContext keeps the
                // windows that QueryStrategyBackTestDetail registers.
                if (!AIRobotContext.IsCanAddPopWindow())
                {
                    HsMessageBox.Show("最多只能同时打开三个回测窗口", "智能机器人");
                    return;
                }

                // The flag blocks a click while the list is loading or another detail is being
                // fetched. The detail call below is synchronous, so the flag is set before it and
                // cleared after it.
                if (IsQuery == true) // 不重复点击
                {
                    return;
                }
                this.IsQuery = true;

                QueryStrategyBackTestDetail(vm);

                this.IsQuery = false;
            });

            //OpenCommand
            OpenCommand = new RelayCommand<HisBackTestViewModel>(vm =>
               {
                   //打开修改策略名
                   var win = new ReBackTestNameWindow(vm.backtest_id, vm.name);
                   // The rename dialog is modal and owned by the main window; the row's name
                   // changes only when ShowDialog returns true.
                   win.Owner = IUV.Core.IuvContext.MainWidow;
                   win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                   if (win.ShowDialog() == true)
                   {
                       //输入框不为空，且名称已重置
                       vm.name = win.StrategyNewName;
                   }
               });
        }

        /// <summary>
        /// 查询回测详情并打开详情窗口
        /// </summary>
        private void QueryStrategyBackTestDetail(HisBackTestViewModel vm)
        {
            // The factor info is fetched synchronously on the calling thread, which is the UI
            // thread when ClickCommand calls this method, and the window that opens is built from
            // the row plus that response.
            string backtestId = vm.backtest_id;
            BackTestType backTestType;
            string[] dates = null;
            var ret = AIRobotStatic.Api.GetBackTestFactorInfo(backtestId, vm.startTime, vm.endTime);
            // A non-zero ErrorNo shows the error text and opens no window.
            if (ret.ErrorNo != 0)
            {
                HsMessageBox.Show("查询回测详情失败:" + ret.ErrorInfo, "智能机器人");
                return;
            }

            // contentList is passed on empty, and factorIdList and dates come straight from the
            // response.
            var contentList = new List<ContentNameType>();
            string factorIdList = null;
            dates = ret.Result.date;
            factorIdList = ret.Result.factor_id_list;
            // The type strings map as follows: a1 or a2 gives FactorBackTest, while b1, b2 and any
            // other value give StrategyBackTest. For example, both "backtest_type_b2" and an
            // unrecognised string open a strategy backtest view.
            if (ret.Result.backtest_type == "backtest_type_a1" || ret.Result.backtest_type == "backtest_type_a2")
            {
                backTestType = BackTestType.FactorBackTest;
            }
            else if (ret.Result.backtest_type == "backtest_type_b1" || ret.Result.backtest_type == "backtest_type_b2")
            {
                backTestType = BackTestType.StrategyBackTest;
            }
            else
            {
                backTestType = BackTestType.StrategyBackTest;
            }

            // Built from the clicked row rather than from the API result, with return, drawdown
            // and progress set to 0 instead of the values shown in the list.
            var info = new HisBackTestInfo();
            info.algorithm_period_return = 0m;
            info.backtest_id = vm.backtest_id;
            info.baseCapital = vm.baseCapital;
            info.endTime = vm.endTime;
            info.frequency = vm.frequency;
            info.max_drawdown = 0m;
            info.name = vm.name;
            info.speed_of_progress = 0m;
            info.startTime = vm.startTime;
            info.time = vm.createTime;

            var win = new PopStrategyBackTestDetail(info, null, backTestType, contentList, dates, info.name, factorIdList, null);
            win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Registering the window before Show counts it towards the limit that ClickCommand
            // checks.
            AIRobotContext.AddPopWindow(win);
            win.Show();
        }


        /// <summary>
        /// 获取列表
        /// </summary>
        private void QueryData()
        {
            // A second call while a query is running is dropped rather than queued.
            if (IsQuery)
            {
                return;
            }
            // Pagination is disabled during the fetch so the page cannot change mid-query; every
            // exit of the dispatcher callback re-enables it and clears IsQuery.
            this.paginations.IsEnabled = false;

            IsQuery = true;
            // The grid is cleared before the fetch starts, so it stays empty while loading and
            // also stays empty if the query fails.
            this.DataSource.Clear();
            this.QueryPrompt = "正在查询回测历史记录...";
            // The page index is read here on the UI thread because the background thread must not
            // touch the control's dependency properties.
            int nIndex = this.paginations.CurrentPageIndex;
            var thread = new System.Threading.Thread(() =>
            {
                var ret = AIRobotStatic.Api.GetBackTestListInfo(nIndex);
                // Results are marshalled back with BeginInvoke because DataSource, QueryPrompt and
                // the pagination control belong to the UI thread.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (ret.ErrorNo != 0)
                    {
                        QueryPrompt = "查询错误:" + ret.ErrorInfo;
                        this.paginations.IsEnabled = true;
                        IsQuery = false;
                        return;
                    }

                    QueryPrompt = "";
                    var backtest_list = ret.Result.backtest_list;
                    // A null or empty list shows a message, adds no rows and leaves RecordCount as
                    // it was.
                    if (backtest_list == null || backtest_list.Count == 0)
                    {
                        QueryPrompt = "未查询到回测历史记录";
                        this.paginations.IsEnabled = true;
                        IsQuery = false;
                        return;
                    }
                    // Sorting happens only within the returned page, newest time first; it does
                    // not reorder records across pages.
                    backtest_list = backtest_list.OrderByDescending(s => s.time).ToList();
                    int count = backtest_list.Count;
                    // total_bars drives how many pages the pagination bar offers.
                    if (this.paginations.RecordCount != ret.Result.total_bars)
                    {
                        this.paginations.RecordCount = ret.Result.total_bars;
                    }
                    // This is the offset of the page's first record. For example, page 3 at size
                    // 50 gives 50 × 2 = 100, so its rows get IDs 101, 102 and onward.
                    int nAddIndex = (int)this.paginations.PageSize * (this.paginations.CurrentPageIndex - 1);

                    HisBackTestInfo info;
                    HisBackTestViewModel item;
                    for (int i = 0; i < count; i++)
                    {
                        info = backtest_list[i];
                        item = new HisBackTestViewModel();
                        item.IsChecked = false;
                        item.ID = (nAddIndex + i + 1);
                        item.createTime = info.time;
                        item.frequency = info.frequency;
                        // The display label is chosen only from whether the frequency equals "1d",
                        // which is daily. Every other value is labelled minute.
                        if (info.frequency == "1d")
                        {
                            item.strfrequency = "日";
                        }
                        else
                        {
                            item.strfrequency = "分钟";
                        }
                        // "f2" renders two decimal places, so 0.1234m becomes "0.12"; the
                        // unrounded decimal is kept in the matching _decimal property.
                        item.algorithm_period_return = info.algorithm_period_return.ToString("f2");
                        item.algorithm_period_return_decimal = info.algorithm_period_return;
                        item.max_drawdown = info.max_drawdown.ToString("f2");
                        item.max_drawdown_decimal = info.max_drawdown;
                        item.name = info.name;
                        // Start and end times are joined into one display string, and the two raw
                        // values are also kept separately for the detail window.
                        item.rangeTime = info.startTime + " 至 " + info.endTime;
                        item.startTime = info.startTime;
                        item.endTime = info.endTime;
                        item.speed_of_progress = info.speed_of_progress.ToString("f2");
                        item.speed_of_progress_decimal = info.speed_of_progress;
                        item.backtest_id = info.backtest_id;
                        item.baseCapital = info.baseCapital;
                       

                        this.DataSource.Add(item);
                    }
                    // The success path ends the query the same way as the two early exits:
                    // pagination is enabled again and the guard is cleared.
                    this.paginations.IsEnabled = true;
                    IsQuery = false;
                }));
            });
            thread.Start();
        }


        /// <summary>
        /// This is the row model for the grid. Every property reads and writes through
        /// ViewModelBase's GetValue and SetValue, keyed by a lambda that names the property.
        /// Numeric results are stored twice, as formatted text and as a decimal.
        /// </summary>
        public class HisBackTestViewModel : ViewModelBase
        {
            /// <summary>
            /// DeleteCommand scans this flag to decide which records to delete; QueryData sets it
            /// to false on every new row.
            /// </summary>
            public bool IsChecked { get { return GetValue<bool>(() => IsChecked); } set { SetValue(() => IsChecked, value); } }
            /// <summary>
            /// The page-offset row number that QueryData assigns, as opposed to the grid's per-page
            /// row header.
            /// </summary>
            public int ID { get { return GetValue<int>(() => ID); } set { SetValue(() => ID, value); } }
            public string backtest_id { get { return GetValue<string>(() => backtest_id); } set { SetValue(() => backtest_id, value); } }
            public string name { get { return GetValue<string>(() => name); } set { SetValue(() => name, value); } }
            public string baseCapital { get { return GetValue<string>(() => baseCapital); } set { SetValue(() => baseCapital, value); } }
            public string frequency { get { return GetValue<string>(() => frequency); } set { SetValue(() => frequency, value); } }
            public string strfrequency { get { return GetValue<string>(() => strfrequency); } set { SetValue(() => strfrequency, value); } }
            public string createTime { get { return GetValue<string>(() => createTime); } set { SetValue(() => createTime, value); } }
            public string startTime { get { return GetValue<string>(() => startTime); } set { SetValue(() => startTime, value); } }
            public string endTime { get { return GetValue<string>(() => endTime); } set { SetValue(() => endTime, value); } }

            public string rangeTime { get { return GetValue<string>(() => rangeTime); } set { SetValue(() => rangeTime, value); } }
            public string algorithm_period_return { get { return GetValue<string>(() => algorithm_period_return); } set { SetValue(() => algorithm_period_return, value); } }
            public decimal algorithm_period_return_decimal { get { return GetValue<decimal>(() => algorithm_period_return_decimal); } set { SetValue(() => algorithm_period_return_decimal, value); } }
            public string max_drawdown { get { return GetValue<string>(() => max_drawdown); } set { SetValue(() => max_drawdown, value); } }
            public decimal max_drawdown_decimal { get { return GetValue<decimal>(() => max_drawdown_decimal); } set { SetValue(() => max_drawdown_decimal, value); } }
            public string speed_of_progress { get { return GetValue<string>(() => speed_of_progress); } set { SetValue(() => speed_of_progress, value); } }
            public decimal speed_of_progress_decimal { get { return GetValue<decimal>(() => speed_of_progress_decimal); } set { SetValue(() => speed_of_progress_decimal, value); } }

        }
    }
}
