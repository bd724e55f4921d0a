/*
 * A WPF control that shows one error message in the AI delegated-trading view. It holds the text
 * in the ErrorPrompt dependency property so a template can bind to it. The static constructor
 * makes WPF use the style keyed to this type.
 */
using IUV.Core;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// AI委托交易-错误信息显示组件
    /// </summary>
    public class ErrorPromptGrid : ComponentBase
    {
        /// <summary>
        /// The default is an empty string, so a template bound to ErrorPrompt shows nothing until a
        /// message is set.
        /// </summary>
        public static readonly DependencyProperty ErrorPromptProperty = DependencyProperty.Register("ErrorPrompt", typeof(string), typeof(ErrorPromptGrid), new PropertyMetadata(""));

        [Browsable(true)]
        [Description("错误提示信息")]
        public string ErrorPrompt
        {
            get { return (string)GetValue(ErrorPromptProperty); }
            set { SetValue(ErrorPromptProperty, value); }
        }


        static ErrorPromptGrid()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ErrorPromptGrid), new FrameworkPropertyMetadata(typeof(ErrorPromptGrid)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }
}
