using HSUCF.WPF.Core;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// 回测策略选择明细（BackTestConentDetail）的一行
    /// </summary>
    public class ContentDetailVm : ViewModelBase
    {
        /// <summary>
        /// 明细内容（模型行为模型编号）
        /// </summary>
        public string ContentDetail
        {
            get { return GetValue(() => ContentDetail); }
            set { SetValue(() => ContentDetail, value); }
        }

        /// <summary>
        /// 明细类型（Res.Instance.策略 / Res.Instance.不更新平仓线）
        /// </summary>
        public string ContentType
        {
            get { return GetValue(() => ContentType); }
            set { SetValue(() => ContentType, value); }
        }

        /// <summary>
        /// 所属因子编号
        /// </summary>
        public string FactorId
        {
            get { return GetValue(() => FactorId); }
            set { SetValue(() => FactorId, value); }
        }
    }
}
