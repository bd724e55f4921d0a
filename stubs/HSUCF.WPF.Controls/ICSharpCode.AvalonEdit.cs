// Stand-in for the text editor ICSharpCode.AvalonEdit.TextEditor (that library is not served here): a multi-line TextBox.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

// 与真实库相同的 XAML 命名空间
[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]

namespace ICSharpCode.AvalonEdit
{
    /// <summary>
    /// 文本编辑器替身：AppendText、ScrollToEnd、Clear 来自 TextBox
    /// </summary>
    public class TextEditor : TextBox
    {
        /// <summary>
        /// 默认多行、可滚动
        /// </summary>
        static TextEditor()
        {
            AcceptsReturnProperty.OverrideMetadata(typeof(TextEditor), new FrameworkPropertyMetadata(true));
            AcceptsTabProperty.OverrideMetadata(typeof(TextEditor), new FrameworkPropertyMetadata(true));
            HorizontalScrollBarVisibilityProperty.OverrideMetadata(typeof(TextEditor), new FrameworkPropertyMetadata(ScrollBarVisibility.Auto));
            VerticalScrollBarVisibilityProperty.OverrideMetadata(typeof(TextEditor), new FrameworkPropertyMetadata(ScrollBarVisibility.Auto));
        }
    }
}
