using Bribebex.Engine.AIRobot;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// NewFactorNameWindow 的交互逻辑
    /// </summary>
    public partial class NewFactorNameWindow
    {
        private StrategyFactorDetailInfo m_value;

        /// <summary>
        /// 构造因子命名窗口
        /// </summary>
        public NewFactorNameWindow(StrategyFactorDetailInfo info)
        {
            InitializeComponent();
            AIRobotContext.RegisterPublish(AIRobotPanel.FactorReName);
            m_value = info;
        }


        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            // Surrounding whitespace is trimmed, so a name made only of spaces fails the empty
            // check.
            string name = TbName.Text.Trim();
            if (name == "" || name == null)
            {
                errorInfo.Text = "名字不能为空";
                return;
            }

            // Commas are rejected outright.
            int pos = name.IndexOf(',');
            if (pos != -1)
            {
                errorInfo.Text = "无法使用非法字符逗号";
                return;
            }
            // The new name is written into the same info object the caller passed in, and the old
            // one is put back if the service does not store it.
            string oldName = m_value.factor_name;
            m_value.factor_name = name;
            AIRobotApiResult result = AIRobotStatic.Api.ModFactorInfo(m_value);
            if (result.ErrorNo == 0)
            {
                // Setting DialogResult closes the dialog. The rename is published only after the
                // service reports ErrorNo 0; any other result shows its error text and keeps the
                // dialog open.
                this.DialogResult = true;
                AIRobotContext.Publish(AIRobotPanel.FactorReName, AIRobotOperation.Add, m_value);
            }
            else
            {
                m_value.factor_name = oldName;
                errorInfo.Text = result.ErrorInfo;
            }       
            
        }
    }
}
