// Stand-in for the host terminal's framework (HSUCF.WPF.Controls): HsNumericUpDown, a text box holding a decimal?.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace HSUCF.WPF.Controls
{
    /// <summary>
    /// 数字输入框：Value 与文本同步（空文本为 null，不能解析的文本不改 Value），上下键加减 1
    /// </summary>
    public class HsNumericUpDown : TextBox
    {
        /// <summary>
        /// 数值（默认双向绑定）
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(decimal?), typeof(HsNumericUpDown),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        private bool isUpdatingFromText;

        /// <summary>
        /// 数值
        /// </summary>
        public decimal? Value
        {
            get { return (decimal?)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HsNumericUpDown box = (HsNumericUpDown)d;
            if (!box.isUpdatingFromText)
            {
                box.ShowValue();
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            decimal parsed;
            string text = this.Text == null ? string.Empty : this.Text.Trim();
            if (text.Length == 0)
            {
                this.SetValueFromText(null);
            }
            else if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out parsed))
            {
                this.SetValueFromText(parsed);
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            // 离开时把不能解析的文本恢复为当前数值
            this.ShowValue();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (!this.IsReadOnly && (e.Key == Key.Up || e.Key == Key.Down))
            {
                decimal current = this.Value ?? 0m;
                this.SetCurrentValue(ValueProperty, e.Key == Key.Up ? current + 1m : current - 1m);
                e.Handled = true;
                return;
            }
            base.OnPreviewKeyDown(e);
        }

        private void SetValueFromText(decimal? value)
        {
            this.isUpdatingFromText = true;
            try
            {
                this.SetCurrentValue(ValueProperty, value);
            }
            finally
            {
                this.isUpdatingFromText = false;
            }
        }

        private void ShowValue()
        {
            decimal? value = this.Value;
            this.SetCurrentValue(TextProperty, value.HasValue ? value.Value.ToString(CultureInfo.CurrentCulture) : string.Empty);
        }
    }
}
