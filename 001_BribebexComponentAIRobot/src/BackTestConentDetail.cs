/*
 * Provides a WPF control that lists back-test content details and opens a modal parameter window
 * for an item through OpenCommand, which is created when the template is applied.
 */
using HSUCF.WPF.Core;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace Bribebex.Component.AIRobot
{
    public class BackTestConentDetail : IUV.Core.ComponentBase
    {
        /// <summary>
        /// Each BackTestConentDetail gets its own collection in the constructor, so the
        /// default in the metadata is never shared.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
          DependencyProperty.Register("DataSource", typeof(System.Collections.ObjectModel.ObservableCollection<ContentDetailVm>), typeof(BackTestConentDetail)
              , new PropertyMetadata(new System.Collections.ObjectModel.ObservableCollection<ContentDetailVm>()));
        [System.ComponentModel.Description("DataSource")]
        [System.ComponentModel.Browsable(true)]
        public System.Collections.ObjectModel.ObservableCollection<ContentDetailVm> DataSource
        {
            get
            {
                return (ObservableCollection<ContentDetailVm>)GetValue(DataSourceProperty);
            }
            set
            {
                SetValue(DataSourceProperty, value);
            }
        }

        public static readonly DependencyProperty OpenCommandProperty =
          DependencyProperty.Register("OpenCommand", typeof(ICommand), typeof(BackTestConentDetail));


        [System.ComponentModel.Description("OpenCommand")]
        [System.ComponentModel.Browsable(true)]
        public ICommand OpenCommand
        {
            get
            {
                return (ICommand)GetValue(OpenCommandProperty);
            }
            set
            {
                SetValue(OpenCommandProperty, value);
            }
        }

        static BackTestConentDetail()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BackTestConentDetail), new FrameworkPropertyMetadata(typeof(BackTestConentDetail)));
        }

        public BackTestConentDetail()
        {
            DataSource = new ObservableCollection<ContentDetailVm>();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The command parameter must be a ContentDetailVm, which is passed straight to
            // OpenStrategyModel.
            OpenCommand = new RelayCommand<ContentDetailVm>(OpenStrategyModel);
        }
        void OpenStrategyModel(ContentDetailVm vm)
        {
            // A value of 0 in IsVisibleStrategyModel turns the window off completely. Any other
            // value allows it.
            if (AIRobotContext.IsVisibleStrategyModel == 0)
            {
                return;
            }
            bool isCommit;
            // The window is built in Query mode from the item's content and factor id and is owned
            // by the main window. It reports through isCommit whether it should be shown.
            PopStrategyModelParamSetting pop = new PopStrategyModelParamSetting(vm.ContentDetail, vm.FactorId, AIRobotOperation.Query, out isCommit)
            { Owner = IUV.Core.IuvContext.MainWidow };
            // Only when isCommit is set is the window centred and shown modally. Otherwise it is
            // created but never displayed.
            if (isCommit)
            {
                pop.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                pop.ShowDialog();
            }
        }

    }
}
