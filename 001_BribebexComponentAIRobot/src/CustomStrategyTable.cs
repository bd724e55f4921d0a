using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using HSUCF.WPF.Controls;
using HSUCF.WPF.Core;
using IUV.Core;
using Bribebex.Engine.AIRobot;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// Custom-strategy list (the strategy tree). Ticking a row chooses that custom strategy and
    /// publishes it to the other robot panels; one is chosen at a time, and the choice is kept in
    /// the user config for the next start.
    /// </summary>
    public class CustomStrategyTable : ComponentBase
    {
        /// <summary>
        /// User config item of the chosen custom strategy: Value is its id, Name its name. The
        /// trade panel reads it at start too.
        /// </summary>
        private const string TradeStrategyConfig = "TradeStrategy";

        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(ObservableCollection<CustomStrategyVm>), typeof(CustomStrategyTable), new PropertyMetadata(new ObservableCollection<CustomStrategyVm>()));

        [Description("DataSource"), Browsable(true)]
        public ObservableCollection<CustomStrategyVm> DataSource
        {
            get => GetValue(DataSourceProperty) as ObservableCollection<CustomStrategyVm>;
            set => SetValue(DataSourceProperty, value);
        }

        public static readonly DependencyProperty CheckCommandProperty = DependencyProperty.Register("CheckCommand", typeof(ICommand), typeof(CustomStrategyTable));

        [Description("CheckCommand"), Browsable(true)]
        public ICommand CheckCommand
        {
            get => GetValue(CheckCommandProperty) as ICommand;
            set => SetValue(CheckCommandProperty, value);
        }

        public static readonly DependencyProperty DeleteCommandProperty = DependencyProperty.Register("DeleteCommand", typeof(ICommand), typeof(CustomStrategyTable));

        [Description("删除命令"), Browsable(true)]
        public ICommand DeleteCommand
        {
            get => GetValue(DeleteCommandProperty) as ICommand;
            set => SetValue(DeleteCommandProperty, value);
        }

        static CustomStrategyTable()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomStrategyTable),
                new FrameworkPropertyMetadata(typeof(CustomStrategyTable)));
        }

        public CustomStrategyTable()
        {
            DataSource = new ObservableCollection<CustomStrategyVm>();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            AIRobotContext.RegisterPublish(AIRobotPanel.CustomStrategy);
            AIRobotContext.AddObserver(AIRobotPanel.CustomStrategy, Notify_CustomStrategy);
            AIRobotContext.AddObserver(AIRobotPanel.Combin, Notify_Combin);
            AIRobotContext.AddObserver(AIRobotPanel.AIRobotMain, Notify_AIRobotClose);
            CheckCommand = new RelayCommand<CustomStrategyVm>(CustomStrategyCheckCommand);
            DeleteCommand = new RelayCommand<CustomStrategyVm>(CustomStrategyDeleteCommand);
            // The strategy chosen before the last close is ticked again and announced, so every
            // panel starts as it was left.
            LoadCustomStrategy(AIRobotContext.GetUserConfig(TradeStrategyConfig, true).Value);
            CustomStrategyVm chosen = DataSource.FirstOrDefault(v => v.IsChecked);
            if (chosen != null)
            {
                AIRobotContext.Publish(AIRobotPanel.CustomStrategy, AIRobotOperation.Change, chosen);
            }
        }

        /// <summary>
        /// Rebuilds the rows from the server and ticks the row whose id is checkedId.
        /// </summary>
        private void LoadCustomStrategy(string checkedId)
        {
            DataSource.Clear();
            AIRobotApiResult<CustomStrategyInfoList> result = AIRobotStatic.Api.CustomStrategyInfoQry();
            if (result.ErrorNo != 0 || result.Result.AttackReferStockList == null)
            {
                return;
            }
            foreach (CustomStrategyInfo item in result.Result.AttackReferStockList)
            {
                DataSource.Add(new CustomStrategyVm { Id = item.id, CustomStrategyName = item.name, IsChecked = item.id == checkedId });
            }
        }

        /// <summary>
        /// The editor's save adds a strategy: the rows are reloaded and the chosen one stays
        /// ticked.
        /// </summary>
        private void Notify_CustomStrategy(AIRobotOperation op, object param)
        {
            if (op == AIRobotOperation.Add)
            {
                CustomStrategyVm chosen = DataSource.FirstOrDefault(v => v.IsChecked);
                LoadCustomStrategy(chosen?.Id);
            }
        }

        /// <summary>
        /// The combination dropped its custom row: the tick is undone and announced, so the other
        /// panels leave custom mode as well.
        /// </summary>
        private void Notify_Combin(AIRobotOperation op, object param)
        {
            if (op == AIRobotOperation.CustomReduce)
            {
                CustomStrategyVm chosen = DataSource.FirstOrDefault(v => v.IsChecked);
                if (chosen != null)
                {
                    chosen.IsChecked = false;
                    AIRobotContext.Publish(AIRobotPanel.CustomStrategy, AIRobotOperation.Change, chosen);
                }
            }
        }

        private void Notify_AIRobotClose(AIRobotOperation op, object param)
        {
            if (op == AIRobotOperation.Close)
            {
                // With nothing ticked the item is cleared, so the next start chooses nothing.
                CustomStrategyVm chosen = DataSource.FirstOrDefault(v => v.IsChecked);
                ConfigItem configItem = AIRobotContext.GetUserConfig(TradeStrategyConfig, false);
                configItem.Value = chosen?.Id;
                configItem.Name = chosen?.CustomStrategyName;
            }
        }

        private void CustomStrategyCheckCommand(CustomStrategyVm vm)
        {
            if (vm.IsChecked)
            {
                foreach (CustomStrategyVm item in DataSource)
                {
                    if (item != vm)
                    {
                        item.IsChecked = false;
                    }
                }
            }
            AIRobotContext.Publish(AIRobotPanel.CustomStrategy, AIRobotOperation.Change, vm);
        }

        private void CustomStrategyDeleteCommand(CustomStrategyVm vm)
        {
            AIRobotApiResult<CustomStrategyInfoList> result = AIRobotStatic.Api.DelCustomStrategyInfo(vm.Id);
            if (result.ErrorNo != 0)
            {
                HsMessageBox.Show("错误：" + result.ErrorInfo, "策略删除失败");
                return;
            }
            if (vm.IsChecked)
            {
                vm.IsChecked = false;
                AIRobotContext.Publish(AIRobotPanel.CustomStrategy, AIRobotOperation.Change, vm);
            }
            DataSource.Remove(vm);
        }
    }
}
