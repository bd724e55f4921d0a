using HSUCF.WPF.Core;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// 选中的自定义策略（AIRobotPanel.CustomStrategy / Change 的消息内容）
    /// </summary>
    public class CustomStrategyVm : ViewModelBase
    {
        /// <summary>
        /// 自定义策略编号
        /// </summary>
        public string Id
        {
            get { return GetValue(() => Id); }
            set { SetValue(() => Id, value); }
        }

        /// <summary>
        /// 自定义策略名称
        /// </summary>
        public string CustomStrategyName
        {
            get { return GetValue(() => CustomStrategyName); }
            set { SetValue(() => CustomStrategyName, value); }
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }
    }
}
