/*
 * Code-behind for a window whose constructor only loads its XAML through InitializeComponent; it
 * adds no fields, handlers or state of its own.
 */
using Bribebex.Engine.AIRobot;
using HSUCF.WPF.Controls;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// NewStockQueryWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NewStockQueryWindow
    {
        /// <summary>
        /// 构造新股查询窗口
        /// </summary>
        public NewStockQueryWindow()
        {
            InitializeComponent();
        }
    }
}
