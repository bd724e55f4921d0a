/*
 * A templated control whose save command publishes an Add operation with the text Python on the
 * custom-strategy panel channel. Each time the template is applied, it registers that channel and
 * then builds the command.
 */
namespace Bribebex.Component.AIRobot
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    using IUV.Core;
    using HSUCF.WPF.Core;

    public class PythonCodeEditor : ComponentBase
    {
        static PythonCodeEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PythonCodeEditor), new FrameworkPropertyMetadata(typeof(PythonCodeEditor)));
        }

        public static readonly DependencyProperty SaveCommandProperty =
            DependencyProperty.Register("SaveCommand", typeof(ICommand), typeof(PythonCodeEditor));

        [Browsable(true)]
        [Description("保存命令")]
        public ICommand SaveCommand
        {
            get { return (ICommand)GetValue(SaveCommandProperty); }
            set { SetValue(SaveCommandProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            AIRobotContext.RegisterPublish(AIRobotPanel.CustomStrategy);
            // Each template apply replaces the command with a new one, and bindings to SaveCommand
            // pick it up through the dependency property.
            SaveCommand = new RelayCommand(() => { AIRobotContext.Publish(AIRobotPanel.CustomStrategy, AIRobotOperation.Add, "Python"); });
        }
    }
}
