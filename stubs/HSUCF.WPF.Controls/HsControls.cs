// Stand-in for the host terminal's framework (HSUCF.WPF.Controls): the simple Hs* controls and HsMessageBox,
// each a thin subclass of the nearest standard WPF control (they keep its default look).
using System.Windows;
using System.Windows.Controls;

namespace HSUCF.WPF.Controls
{
    /// <summary>
    /// 宿主风格窗口
    /// </summary>
    public class HsWindow : Window
    {
    }

    /// <summary>
    /// 宿主风格按钮
    /// </summary>
    public class HsButton : Button
    {
    }

    /// <summary>
    /// 宿主风格文本框
    /// </summary>
    public class HsTextBox : TextBox
    {
    }

    /// <summary>
    /// 宿主风格复选框
    /// </summary>
    public class HsCheckBox : CheckBox
    {
    }

    /// <summary>
    /// 宿主风格选项卡
    /// </summary>
    public class HsTabControl : TabControl
    {
    }

    /// <summary>
    /// 宿主风格表格
    /// </summary>
    public class HsDataGrid : DataGrid
    {
    }

    /// <summary>
    /// 忙碌指示：IsActive 为 true 时显示并转动（不确定进度条）
    /// </summary>
    public class HsProgressRing : ProgressBar
    {
        /// <summary>
        /// 是否激活
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(HsProgressRing),
                new FrameworkPropertyMetadata(false, OnIsActiveChanged));

        /// <summary>
        /// 默认未激活，隐藏
        /// </summary>
        static HsProgressRing()
        {
            VisibilityProperty.OverrideMetadata(typeof(HsProgressRing), new FrameworkPropertyMetadata(Visibility.Hidden));
        }

        /// <summary>
        /// 是否激活
        /// </summary>
        public bool IsActive
        {
            get { return (bool)this.GetValue(IsActiveProperty); }
            set { this.SetValue(IsActiveProperty, value); }
        }

        private static void OnIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HsProgressRing ring = (HsProgressRing)d;
            bool active = (bool)e.NewValue;
            ring.SetCurrentValue(IsIndeterminateProperty, active);
            ring.SetCurrentValue(VisibilityProperty, active ? Visibility.Visible : Visibility.Hidden);
        }
    }

    /// <summary>
    /// 宿主消息框，交给 System.Windows.MessageBox 显示
    /// </summary>
    public static class HsMessageBox
    {
        /// <summary>
        /// 显示消息
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText)
        {
            return MessageBox.Show(messageBoxText);
        }

        /// <summary>
        /// 显示带标题的消息
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            return MessageBox.Show(messageBoxText, caption ?? string.Empty);
        }

        /// <summary>
        /// 显示带标题和按钮的消息，返回所按的按钮
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            return MessageBox.Show(messageBoxText, caption ?? string.Empty, button);
        }
    }
}
