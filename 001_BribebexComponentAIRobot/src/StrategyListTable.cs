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
    /// Saved-strategy list of the strategy design page. Ticking a row loads that factor into the
    /// shared strategy and tells the other robot panels to show it.
    /// </summary>
    public class StrategyListTable : ComponentBase
    {
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(ObservableCollection<StrategyViewModel>), typeof(StrategyListTable), new PropertyMetadata(new ObservableCollection<StrategyViewModel>()));

        [Description("DataSource"), Browsable(true)]
        public ObservableCollection<StrategyViewModel> DataSource
        {
            get => GetValue(DataSourceProperty) as ObservableCollection<StrategyViewModel>;
            set => SetValue(DataSourceProperty, value);
        }

        public static readonly DependencyProperty CheckCommandProperty = DependencyProperty.Register("CheckCommand", typeof(ICommand), typeof(StrategyListTable));

        [Description("CheckCommand"), Browsable(true)]
        public ICommand CheckCommand
        {
            get => GetValue(CheckCommandProperty) as ICommand;
            set => SetValue(CheckCommandProperty, value);
        }

        public static readonly DependencyProperty DeleteCommandProperty = DependencyProperty.Register("DeleteCommand", typeof(ICommand), typeof(StrategyListTable));

        [Description("删除命令"), Browsable(true)]
        public ICommand DeleteCommand
        {
            get => GetValue(DeleteCommandProperty) as ICommand;
            set => SetValue(DeleteCommandProperty, value);
        }

        static StrategyListTable()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StrategyListTable),
                new FrameworkPropertyMetadata(typeof(StrategyListTable)));
        }

        public StrategyListTable()
        {
            DataSource = new ObservableCollection<StrategyViewModel>();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            AIRobotContext.RegisterPublish(AIRobotPanel.StrategyGrid);
            AIRobotContext.AddObserver(AIRobotPanel.FactorReName, Notify_FactorReName);
            // The backtest detail reads the rows through the context, so it must point at this
            // same collection before rows are added.
            AIRobotContext.StrategyViewModelCollection = DataSource;
            LoadStrategyList();
            CheckCommand = new RelayCommand<StrategyViewModel>(StrategyCheckCommand);
            DeleteCommand = new RelayCommand<StrategyViewModel>(StrategyDeleteCommand);
        }

        /// <summary>
        /// Rebuilds the rows from the user's saved factors, numbered from 1. An answer with no
        /// data comes back as ErrorNo -1 and leaves the list empty.
        /// </summary>
        private void LoadStrategyList()
        {
            DataSource.Clear();
            AIRobotApiResult<StrategyFactorInfoList> result = AIRobotStatic.Api.QueryFactorInfoList();
            if (result.ErrorNo != 0 || result.Result.factor_list == null)
            {
                return;
            }
            foreach (StrategyFactorDetailInfo item in result.Result.factor_list)
            {
                DataSource.Add(new StrategyViewModel { ID = (DataSource.Count + 1).ToString(), StrategyID = item.factor_id, StrategyName = item.factor_name });
            }
        }

        private void Notify_FactorReName(AIRobotOperation op, object param)
        {
            if (op == AIRobotOperation.Add)
            {
                LoadStrategyList();
            }
        }

        /// <summary>
        /// One strategy is opened at a time. The queried factor replaces the shared strategy
        /// before StrategyQuery is published, because every handler reads it from there.
        /// </summary>
        private void StrategyCheckCommand(StrategyViewModel vm)
        {
            foreach (StrategyViewModel item in DataSource)
            {
                if (item != vm)
                {
                    item.IsChecked = false;
                }
            }
            if (!vm.IsChecked)
            {
                return;
            }
            AIRobotApiResult<StrategyFactorDetailInfo> result = AIRobotStatic.Api.QueryStrategyFactor(vm.StrategyID);
            if (result.ErrorNo != 0)
            {
                vm.IsChecked = false;
                HsMessageBox.Show("错误：" + result.ErrorInfo, "策略查询失败");
                return;
            }
            // The panels dereference these parts without checks, so a part the server leaves out
            // starts empty.
            StrategyFactorDetailInfo detailInfo = result.Result;
            detailInfo.model_id_list ??= new List<string>();
            detailInfo.strategy ??= new StrategyFactorStrategyInfo();
            detailInfo.risk ??= new StrategyFactorRiskInfo();
            detailInfo.entrust ??= new StrategyEntrustDetailInfo();
            AIRobotContext.StrategyDetailInfo = detailInfo;
            AIRobotContext.Publish(AIRobotPanel.StrategyGrid, AIRobotOperation.StrategyQuery, null);
        }

        private void StrategyDeleteCommand(StrategyViewModel vm)
        {
            AIRobotApiResult<StrategyFactorIdInfo> result = AIRobotStatic.Api.DelStrategyFactor(vm.StrategyID);
            if (result.ErrorNo != 0)
            {
                HsMessageBox.Show("错误：" + result.ErrorInfo, "策略删除失败");
                return;
            }
            DataSource.Remove(vm);
            AIRobotContext.Publish(AIRobotPanel.StrategyGrid, AIRobotOperation.Delete, vm);
        }
    }
}
