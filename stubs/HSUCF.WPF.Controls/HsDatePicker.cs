// Stand-in for the host terminal's framework (HSUCF.WPF.Controls): HsDatePicker, a WPF DatePicker with Value/MinValue/MaxValue.
using System;
using System.Windows;
using System.Windows.Controls;

namespace HSUCF.WPF.Controls
{
    /// <summary>
    /// 日期选择：Value 即所选日期（限在 MinValue..MaxValue 内），日期文本变化时发出 TextChanged
    /// </summary>
    public class HsDatePicker : DatePicker
    {
        /// <summary>
        /// 所选日期（默认双向绑定）
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(DateTime?), typeof(HsDatePicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceDate));

        /// <summary>
        /// 最小日期
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(DateTime?), typeof(HsDatePicker),
                new FrameworkPropertyMetadata(null, OnRangeChanged));

        /// <summary>
        /// 最大日期
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(DateTime?), typeof(HsDatePicker),
                new FrameworkPropertyMetadata(null, OnRangeChanged));

        /// <summary>
        /// 日期文本变化（选择、输入或设置 Value 后）
        /// </summary>
        public event RoutedEventHandler TextChanged;

        /// <summary>
        /// 所选日期
        /// </summary>
        public DateTime? Value
        {
            get { return (DateTime?)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// 最小日期
        /// </summary>
        public DateTime? MinValue
        {
            get { return (DateTime?)this.GetValue(MinValueProperty); }
            set { this.SetValue(MinValueProperty, value); }
        }

        /// <summary>
        /// 最大日期
        /// </summary>
        public DateTime? MaxValue
        {
            get { return (DateTime?)this.GetValue(MaxValueProperty); }
            set { this.SetValue(MaxValueProperty, value); }
        }

        protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectedDateChanged(e);
            this.SetCurrentValue(ValueProperty, this.SelectedDate);
            if (this.SelectedDate != this.Value)
            {
                // 选中的日期超出范围：改回限定后的日期，由那次变化发出 TextChanged
                this.SetCurrentValue(SelectedDateProperty, this.Value);
                return;
            }
            RoutedEventHandler handler = this.TextChanged;
            if (handler != null)
            {
                handler(this, new RoutedEventArgs(null, this));
            }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HsDatePicker picker = (HsDatePicker)d;
            if (picker.SelectedDate != picker.Value)
            {
                picker.SetCurrentValue(SelectedDateProperty, picker.Value);
            }
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static object CoerceDate(DependencyObject d, object baseValue)
        {
            HsDatePicker picker = (HsDatePicker)d;
            DateTime? value = (DateTime?)baseValue;
            if (!value.HasValue)
            {
                return baseValue;
            }
            if (picker.MinValue.HasValue && value.Value < picker.MinValue.Value)
            {
                return picker.MinValue;
            }
            if (picker.MaxValue.HasValue && value.Value > picker.MaxValue.Value)
            {
                return picker.MaxValue;
            }
            return baseValue;
        }
    }
}
