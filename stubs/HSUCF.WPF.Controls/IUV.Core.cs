// Stand-in for the host terminal's framework (IUV.Core): ComponentBase and IuvContext, only what the component uses.
using System.Windows;
using System.Windows.Controls;

namespace IUV.Core
{
    /// <summary>
    /// 组件基类：宿主放入窗口的自定义控件都继承它（模板来自各组件的 Generic.xaml）
    /// </summary>
    public class ComponentBase : Control
    {
    }

    /// <summary>
    /// 宿主上下文
    /// </summary>
    public static class IuvContext
    {
        private static Window mainWidow;

        /// <summary>
        /// 宿主主窗口（名称拼写沿用宿主）；未设置时取当前应用的主窗口
        /// </summary>
        public static Window MainWidow
        {
            get
            {
                if (mainWidow != null)
                {
                    return mainWidow;
                }
                return Application.Current != null ? Application.Current.MainWindow : null;
            }
            set
            {
                mainWidow = value;
            }
        }
    }
}
