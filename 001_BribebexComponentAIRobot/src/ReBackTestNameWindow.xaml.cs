/*
 * A dialog for renaming a backtest record. The constructor keeps the backtest id and shows the
 * current name. OK trims the text, rejects an empty name, and sends the rename request through
 * AIRobotStatic.Api.ModStrategyName. On ErrorNo 0 it stores the new name and closes with true;
 * otherwise it shows the service's error text and stays open. Cancel closes with false.
 */
using Bribebex.Engine.AIRobot;
using System.Windows;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// ReBackTestNameWindow 的交互逻辑：修改回测记录的名称
    /// </summary>
    public partial class ReBackTestNameWindow
    {
        /// <summary>
        /// Set once by the constructor and sent with every rename request.
        /// </summary>
        private string m_BacktestId;

        /// <summary>
        /// 构造回测改名窗口
        /// </summary>
        /// <param name="backtestId">回测编号</param>
        /// <param name="name">当前名称</param>
        public ReBackTestNameWindow(string backtestId, string name)
        {
            InitializeComponent();
            m_BacktestId = backtestId;
            TbName.Text = name;
        }

        /// <summary>
        /// 改名成功后的新名称
        /// </summary>
        public string StrategyNewName { get; private set; }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            // Trimming makes an all-blank entry such as "   " become "", so it is rejected here
            // without calling the service.
            string name = TbName.Text.Trim();
            if (name == "")
            {
                errorInfo.Text = "名字不能为空";
                return;
            }
            AIRobotApiResult result = AIRobotStatic.Api.ModStrategyName(m_BacktestId, name);
            if (result.ErrorNo == 0)
            {
                // The name is exposed only after the service accepted it; setting DialogResult
                // closes the dialog.
                StrategyNewName = name;
                this.DialogResult = true;
            }
            else
            {
                // The dialog stays open so the user can retry, and StrategyNewName keeps its
                // previous value.
                errorInfo.Text = result.ErrorInfo;
            }
        }
    }
}
