/*
 * A WPF list control that shows strategy backtests, offers refresh, delete, open-detail and rename
 * actions on them, and keeps its rows in DataSource. LoadData asks the API for the list on a
 * worker thread, then on the UI thread sorts the replies newest first, turns each into a
 * display-ready HisBackTestViewModel, and fills DataSource. OnApplyTemplate starts the first load
 * and builds the four commands. Delete removes the checked rows through the API and reloads. Click
 * fetches factor info and opens a detail popup. Open renames a row through a dialog. The
 * _IsLoading flag is shared by LoadData and ClickCommand, so each is ignored while the other holds
 * it.
 */
using HSUCF.WPF.Controls;
using HSUCF.WPF.Core;
using IUV.Core;
using Newtonsoft.Json;
using Bribebex.Engine.AIRobot;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// A templated control with no commands until OnApplyTemplate runs. Until then, anything bound
    /// to RefreshCommand, DeleteCommand, ClickCommand or OpenCommand sees null.
    /// </summary>
    public class StrategyBackTestList : ComponentBase
    {
        /// <summary>
        /// LoadData sets this until its reply has been applied on the UI thread, and ClickCommand
        /// sets it around open. While it is set, both of them return without doing anything.
        /// </summary>
        private bool _IsLoading = false; //防止多次点击，把线程搞爆

        public static readonly DependencyProperty DataSourceProperty;
        public static readonly DependencyProperty RefreshCommandProperty;
        public static readonly DependencyProperty DeleteCommandProperty;
        public static readonly DependencyProperty ClickCommandProperty;
        public static readonly DependencyProperty OpenCommandProperty;
        public static readonly DependencyProperty QueryPromptProperty;

        /// <summary>
        /// One row of the list. Every figure is held as a preformatted string. IsChecked marks the
        /// row for DeleteCommand, and ID is the row's 1-based position after sorting.
        /// </summary>
        public class HisBackTestViewModel : ViewModelBase
        {
            public bool IsChecked { get { return GetValue(() => IsChecked); } set { SetValue(() => IsChecked, value); } }
            public int ID { get { return GetValue(() => ID); } set { SetValue(() => ID, value); } }
            public string backtest_id { get { return GetValue(() => backtest_id); } set { SetValue(() => backtest_id, value); } }
            public string name { get { return GetValue(() => name); } set { SetValue(() => name, value); } }
            public string baseCapital { get { return GetValue(() => baseCapital); } set { SetValue(() => baseCapital, value); } } //本金
            public string frequency { get { return GetValue(() => frequency); } set { SetValue(() => frequency, value); } }
            /// <summary>
            /// A display label derived from frequency in LoadData; frequency itself keeps the raw
            /// value.
            /// </summary>
            public string strfrequency { get { return GetValue(() => strfrequency); } set { SetValue(() => strfrequency, value); } }
            public string createTime { get { return GetValue(() => createTime); } set { SetValue(() => createTime, value); } }
            public string startTime { get { return GetValue(() => startTime); } set { SetValue(() => startTime, value); } }
            public string endTime { get { return GetValue(() => endTime); } set { SetValue(() => endTime, value); } }
            /// <summary>
            /// startTime and endTime joined with a separator for display; the two parts are also
            /// kept separately.
            /// </summary>
            public string rangeTime { get { return GetValue(() => rangeTime); } set { SetValue(() => rangeTime, value); } }

            public string algorithm_period_return { get { return GetValue(() => algorithm_period_return); } set { SetValue(() => algorithm_period_return, value); } }
            public string max_drawdown { get { return GetValue(() => max_drawdown); } set { SetValue(() => max_drawdown, value); } }
            public string speed_of_progress { get { return GetValue(() => speed_of_progress); } set { SetValue(() => speed_of_progress, value); } }
        }

        static StrategyBackTestList()
        {
            // This default collection is replaced by each instance's own in the constructor.
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(ObservableCollection<HisBackTestViewModel>), typeof(StrategyBackTestList), new PropertyMetadata(new ObservableCollection<HisBackTestViewModel>()));
            RefreshCommandProperty = DependencyProperty.Register("RefreshCommand", typeof(ICommand), typeof(StrategyBackTestList));
            DeleteCommandProperty = DependencyProperty.Register("DeleteCommand", typeof(ICommand), typeof(StrategyBackTestList));
            ClickCommandProperty = DependencyProperty.Register("ClickCommand", typeof(ICommand), typeof(StrategyBackTestList));
            OpenCommandProperty = DependencyProperty.Register("OpenCommand", typeof(ICommand), typeof(StrategyBackTestList));
            QueryPromptProperty = DependencyProperty.Register("QueryPrompt", typeof(string), typeof(StrategyBackTestList), new PropertyMetadata(""));
            // Points the default style key at this type, so the template comes from a style keyed
            // to StrategyBackTestList rather than one keyed to the base class.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(StrategyBackTestList), new FrameworkPropertyMetadata(typeof(StrategyBackTestList)));
        }

        public StrategyBackTestList()
        {
            // The metadata default is a single object shared by every instance. Without this line,
            // Clear and Add on one list would change the rows of every other list.
            DataSource = new ObservableCollection<HisBackTestViewModel>();
        }

        #region DependencyProperty


        [Browsable(true), Description("DataSource")]
        public ObservableCollection<HisBackTestViewModel> DataSource
        {
            get { return (ObservableCollection<HisBackTestViewModel>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }


        [Browsable(true), Description("刷新命令")]
        public ICommand RefreshCommand
        {
            get { return (ICommand)GetValue(RefreshCommandProperty); }
            set { SetValue(RefreshCommandProperty, value); }
        }

        [Browsable(true), Description("删除命令")]
        public ICommand DeleteCommand
        {
            get { return (ICommand)GetValue(DeleteCommandProperty); }
            set { SetValue(DeleteCommandProperty, value); }
        }


        [Browsable(true), Description("ClickCommand")]
        public ICommand ClickCommand
        {
            get { return (ICommand)GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }


        [Browsable(true), Description("OpenCommand")]
        public ICommand OpenCommand
        {
            get { return (ICommand)GetValue(OpenCommandProperty); }
            set { SetValue(OpenCommandProperty, value); }
        }

        [Browsable(true), Description("提示信息")]
        public string QueryPrompt
        {
            get { return (string)GetValue(QueryPromptProperty); }
            set { SetValue(QueryPromptProperty, value); }
        }

        /// <summary>
        /// Runs synchronously on the UI thread. If the factor-info call fails, it shows the error
        /// and opens nothing. Otherwise it passes the reply's dates and factor id list, together
        /// with a HisBackTestInfo built from the row, to a new detail popup.
        /// </summary>
        void open(HisBackTestViewModel vm)
        {
            string strategy_id = vm.backtest_id;
            // This start value is always overwritten by the type mapping below.
            BackTestType bkType = 0;
            string[] arrayDate = null;

            var backFacInfo = AIRobotStatic.Api.GetBackTestFactorInfo(strategy_id, vm.startTime, vm.endTime);
            if (backFacInfo.ErrorNo != 0)
            {
                HsMessageBox.Show("获取回测因子信息失败，" + backFacInfo.ErrorInfo, "系统提示");
                return;
            }

            List<ContentNameType> outputs = new List<ContentNameType>();
            string backTestFactorIds = null;
            arrayDate = backFacInfo.Result.date;
            backTestFactorIds = backFacInfo.Result.factor_id_list;

            // Only "FACTOR_BACK_TEST_TOOL" selects a factor backtest. "STRATEGY_BACK_TEST_TOOL",
            // "MACHINE" and any other value, including null, all select StrategyBackTest.
            if (backFacInfo.Result.backtest_type == "FACTOR_BACK_TEST_TOOL") bkType = BackTestType.FactorBackTest;
            else if (backFacInfo.Result.backtest_type == "STRATEGY_BACK_TEST_TOOL" || backFacInfo.Result.backtest_type == "MACHINE") bkType = BackTestType.StrategyBackTest;
            else bkType = BackTestType.StrategyBackTest;
            // Return, drawdown and progress are passed as 0 instead of the row's formatted
            // strings, and the row's createTime goes into time.
            var strategyInfo = new HisBackTestInfo
            {
                algorithm_period_return = 0,
                backtest_id = vm.backtest_id,
                baseCapital = vm.baseCapital,
                endTime = vm.endTime,
                frequency = vm.frequency,
                max_drawdown = 0,
                name = vm.name,
                speed_of_progress = 0,
                startTime = vm.startTime,
                time = vm.createTime

            };

            // outputs is still the empty list created above.
            PopStrategyBackTestDetail win = new PopStrategyBackTestDetail(strategyInfo, null, bkType, outputs, arrayDate, strategyInfo.name, backTestFactorIds, null) { WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen };
            // Registering the window here is what AIRobotContext.IsCanAddPopWindow counts when
            // ClickCommand checks the popup limit.
            AIRobotContext.AddPopWindow(win);
            win.Show();
        }

        #endregion
        public override void OnApplyTemplate()
        {
            // Loads right away, before the commands exist. Each time the template is applied, the
            // list reloads and all four commands are replaced.
            base.OnApplyTemplate();
            LoadData();

            RefreshCommand = new RelayCommand(() => LoadData());
            DeleteCommand = new RelayCommand(() =>
            {
                // The user is asked to confirm before the selection is checked, so the prompt
                // appears even when no row is checked.
                if (HsMessageBox.Show("确认删除选中的策略回测列表?", "系统提示", MessageBoxButton.OKCancel) != MessageBoxResult.OK) return;
                bool hasCheck = false;
                foreach (var vm in DataSource)
                {
                    if (vm.IsChecked)
                    {
                        // Each checked backtest is deleted with its own call. The call's result is
                        // not inspected here; the reload below shows what remains.
                        AIRobotStatic.Api.DelStrategyId(vm.backtest_id);
                        hasCheck = true;
                    }
                }
                // If nothing was checked, the list is not reloaded.
                if (!hasCheck)
                {
                    HsMessageBox.Show("请选择要删除的回测", "系统提示");
                    return;
                }
                // If a load is still pending, this call returns without reloading.
                LoadData();
            });
            ClickCommand = new RelayCommand<HisBackTestViewModel>(vm =>
            {
                // The popup limit is checked first, so the limit message appears even while a load
                // is running.
                if (!AIRobotContext.IsCanAddPopWindow())
                {
                    HsMessageBox.Show("已超过最大弹出窗口数量", "系统提示");
                    return;
                }
                // The flag is set on the UI thread and open runs to completion there, so a click
                // that arrives during a list load is dropped.
                if (_IsLoading) return;
                _IsLoading = true;
                open(vm);
                _IsLoading = false;
            });
            OpenCommand = new RelayCommand<HisBackTestViewModel>(vm =>
               {
                   // The dialog is modal and owned by the main window, and it gets the row's
                   // current id and name.
                   ReBackTestNameWindow win = new ReBackTestNameWindow(vm.backtest_id, vm.name) { Owner = IuvContext.MainWidow };
                   win.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                   if (win.ShowDialog() == true)
                   {
                       // Only the local row's name changes on OK; the list is not reloaded.
                       vm.name = win.StrategyNewName;
                   }
               });
        }

        /// <summary>
        /// Shows a waiting prompt, fetches the list off the UI thread, and applies the reply
        /// through the dispatcher. A call made while the flag is set does nothing.
        /// </summary>
        private void LoadData()
        {
            if (_IsLoading) return;
            _IsLoading = true;
            // Old rows are cleared at once on the UI thread, so only the prompt shows while the
            // request runs.
            DataSource.Clear();
            QueryPrompt = "正在查询【策略回测】列表,请稍等...";
            Thread td = new Thread(() =>
            {
                // This blocking call runs on the worker thread, so the UI stays responsive.
                var ret = AIRobotStatic.Api.GetBackTestListInfo(1);
                // Results are applied through the dispatcher because DataSource and QueryPrompt
                // are bound to the UI and must be changed on its thread.
                // The flag is cleared only once the reply is applied, so a second load cannot
                // clear the list in between and have both replies add their rows.
                base.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The flag is cleared before the error check, so a failed or empty reply still
                    // allows the next refresh.
                    _IsLoading = false;
                    if (ret.ErrorNo != 0)
                    {
                        this.QueryPrompt = "【策略回测列表】数据查询失败，错误描述：" + ret.ErrorInfo;
                        return;
                    }
                    this.QueryPrompt = "";

                    var historyInfos = ret.Result.backtest_list;
                    if (historyInfos == null || historyInfos.Count == 0)
                    {
                        this.QueryPrompt = "【策略回测列表】数据为空";
                        return;
                    }
                    // Sorts on the time string, so the order is chronological only when all times
                    // use the same fixed-width format.
                    historyInfos = historyInfos.OrderByDescending(s => s.time).ToList();
                    var count = historyInfos.Count;
                    HisBackTestInfo info = null;
                    for (int i = 0; i < count; i++)
                    {
                        info = historyInfos[i];
                        HisBackTestViewModel vm = new HisBackTestViewModel();
                        vm.IsChecked = false;
                        // Numbering follows the sorted order: with three results, the newest row
                        // gets ID 1 and the oldest gets ID 3.
                        vm.ID = i + 1;
                        vm.createTime = info.time;
                        vm.frequency = info.frequency;
                        // Only the exact value "1d" shows as daily bars. Any other value,
                        // including null, is shown as minute bars.
                        if (info.frequency == "1d")
                        {
                            vm.strfrequency = "日k";
                        }
                        else
                        {
                            vm.strfrequency = "分钟k";
                        }
                        // "f2" rounds to two decimals: 0.1234 becomes "0.12" and 5 becomes "5.00".
                        vm.algorithm_period_return = info.algorithm_period_return.ToString("f2");
                        vm.max_drawdown = info.max_drawdown.ToString("f2");
                        vm.name = info.name;
                        // With start "A" and end "B", this gives "A  至  B", with two spaces on
                        // each side of the separator.
                        vm.rangeTime = info.startTime + "  至  " + info.endTime;
                        vm.startTime = info.startTime; ;
                        vm.endTime = info.endTime;
                        vm.speed_of_progress = info.speed_of_progress.ToString("f2");
                        vm.backtest_id = info.backtest_id;
                        vm.baseCapital = info.baseCapital;
                        this.DataSource.Add(vm);
                    }
                }));
            });
            // The thread is not marked as a background thread, so it keeps the process alive until
            // the request returns.
            td.Start();
        }

    }
}
