/*
 * The view model for one row of the stock-picking condition table. Each property reads and writes
 * its value through the base class's GetValue and SetValue, keyed by a lambda that names the
 * property itself. The getter and setter of each property pass the same lambda, so they address
 * one stored value.
 */
using HSUCF.WPF.Core;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// 选股条件表（StrategyElementTable）的一行：一个可勾选的选股条件
    /// </summary>
    public class StrategyElementVm : ViewModelBase
    {
        /// <summary>
        /// 是否勾选
        /// </summary>
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        /// <summary>
        /// 配置中的序号（属性 no）
        /// </summary>
        public string ElementNo
        {
            // The number is kept as text, just as it appears in the configuration.
            get { return GetValue(() => ElementNo); }
            set { SetValue(() => ElementNo, value); }
        }

        /// <summary>
        /// 条件键（如 pb_times_low）
        /// </summary>
        public string ElementKey
        {
            get { return GetValue(() => ElementKey); }
            set { SetValue(() => ElementKey, value); }
        }

        /// <summary>
        /// 条件阈值
        /// </summary>
        public decimal ElementValue
        {
            // A decimal, so a threshold such as 1.5 keeps its exact digits. ElementUnit carries
            // its unit separately.
            get { return GetValue(() => ElementValue); }
            set { SetValue(() => ElementValue, value); }
        }

        /// <summary>
        /// 条件显示名称
        /// </summary>
        public string ElementCondition
        {
            get { return GetValue(() => ElementCondition); }
            set { SetValue(() => ElementCondition, value); }
        }

        /// <summary>
        /// 阈值单位（倍、亿、%）
        /// </summary>
        public string ElementUnit
        {
            get { return GetValue(() => ElementUnit); }
            set { SetValue(() => ElementUnit, value); }
        }
    }
}
