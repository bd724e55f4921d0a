using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using HSUCF.WPF.Core;
using IUV.Core;
using Bribebex.Engine.AIRobot;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// Model list of the strategy design page. Ticking a row chooses that model for the
    /// combination and publishes it to the other robot panels; one model is chosen at a time.
    /// </summary>
    public class StrategyModelTable : ComponentBase
    {
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(ObservableCollection<StrategyModel>), typeof(StrategyModelTable), new PropertyMetadata(new ObservableCollection<StrategyModel>()));

        [Description("DataSource"), Browsable(true)]
        public ObservableCollection<StrategyModel> DataSource
        {
            get => GetValue(DataSourceProperty) as ObservableCollection<StrategyModel>;
            set => SetValue(DataSourceProperty, value);
        }

        public static readonly DependencyProperty CheckCommandProperty = DependencyProperty.Register("CheckCommand", typeof(ICommand), typeof(StrategyModelTable));

        [Description("CheckCommand"), Browsable(true)]
        public ICommand CheckCommand
        {
            get => GetValue(CheckCommandProperty) as ICommand;
            set => SetValue(CheckCommandProperty, value);
        }

        public static readonly DependencyProperty AddCommandProperty = DependencyProperty.Register("AddCommand", typeof(ICommand), typeof(StrategyModelTable));

        [Description("新建模型命令"), Browsable(true)]
        public ICommand AddCommand
        {
            get => GetValue(AddCommandProperty) as ICommand;
            set => SetValue(AddCommandProperty, value);
        }

        static StrategyModelTable()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StrategyModelTable),
                new FrameworkPropertyMetadata(typeof(StrategyModelTable)));
        }

        public StrategyModelTable()
        {
            DataSource = new ObservableCollection<StrategyModel>();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            AIRobotContext.RegisterPublish(AIRobotPanel.Model);
            AIRobotContext.AddObserver(AIRobotPanel.Combin, Notify_Combin);
            LoadStrategyModel();
            CheckCommand = new RelayCommand<StrategyModel>(StrategyModelCheckCommand);
            AddCommand = new RelayCommand(AddStrategyModel);
        }

        /// <summary>
        /// Rebuilds the rows from the user's models on the server, all unticked. An answer with no
        /// data comes back as ErrorNo -1 and leaves the list empty.
        /// </summary>
        private void LoadStrategyModel()
        {
            DataSource.Clear();
            AIRobotApiResult<StrategyModelInfo> result = AIRobotStatic.Api.QueryStrategyCollect();
            if (result.ErrorNo != 0 || result.Result.model_list == null)
            {
                return;
            }
            foreach (StrategyModelDetailInfo item in result.Result.model_list)
            {
                DataSource.Add(new StrategyModel(item.model_id.ToString(), false));
            }
        }

        /// <summary>
        /// The combination keeps one model, so ticking a row unticks the others. Unticking sends
        /// null, which empties the combination's model list.
        /// </summary>
        private void StrategyModelCheckCommand(StrategyModel model)
        {
            if (model.IsChecked)
            {
                foreach (StrategyModel item in DataSource)
                {
                    if (item != model)
                    {
                        item.IsChecked = false;
                    }
                }
                AIRobotContext.Publish(AIRobotPanel.Model, AIRobotOperation.Change, model.Key);
            }
            else
            {
                AIRobotContext.Publish(AIRobotPanel.Model, AIRobotOperation.Change, null);
            }
        }

        private void Notify_Combin(AIRobotOperation op, object param)
        {
            if (op == AIRobotOperation.ModelReduce)
            {
                string key = param as string;
                foreach (StrategyModel item in DataSource)
                {
                    // The combination has already emptied its model list, so only the row is
                    // unticked and nothing is republished.
                    if (item.Key == key)
                    {
                        item.IsChecked = false;
                    }
                }
            }
        }

        private void AddStrategyModel()
        {
            bool isSuccess;
            var settingPop = new PopStrategyModelParamSetting(null, null, AIRobotOperation.Add, out isSuccess)
            {
                Owner = IuvContext.MainWidow,
            };
            if (isSuccess)
            {
                settingPop.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                if (settingPop.ShowDialog() == true)
                {
                    LoadStrategyModel();
                }
            }
        }
    }
}
