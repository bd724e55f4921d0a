// Stand-in for the host terminal's framework (HSUCF.WPF.Controls): HsPagination, a pager built from plain buttons in code.
using System;
using System.Windows;
using System.Windows.Controls;

namespace HSUCF.WPF.Controls
{
    /// <summary>
    /// 页码变化参数
    /// </summary>
    public class PageIndexChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 构造
        /// </summary>
        public PageIndexChangedEventArgs(int pageIndex)
        {
            this.PageIndex = pageIndex;
        }

        /// <summary>
        /// 新页码（从 1 开始）
        /// </summary>
        public int PageIndex { get; private set; }
    }

    /// <summary>
    /// 页码变化处理
    /// </summary>
    public delegate void PageIndexChangedEventHandler(DependencyObject sender, PageIndexChangedEventArgs e);

    /// <summary>
    /// 分页：按记录数和每页条数算页数；用户换页时发出 PageIndexChanged，点刷新时发出 RefreshButtonClick
    /// （代码里设置 CurrentPageIndex 不发事件）
    /// </summary>
    public class HsPagination : ContentControl
    {
        /// <summary>
        /// 每页条数
        /// </summary>
        public static readonly DependencyProperty PageSizeProperty =
            DependencyProperty.Register("PageSize", typeof(uint), typeof(HsPagination),
                new FrameworkPropertyMetadata(10u, OnPagingChanged));

        /// <summary>
        /// 当前页（从 1 开始，限在 1..PageCount）
        /// </summary>
        public static readonly DependencyProperty CurrentPageIndexProperty =
            DependencyProperty.Register("CurrentPageIndex", typeof(int), typeof(HsPagination),
                new FrameworkPropertyMetadata(1, OnPagingChanged, CoercePageIndex));

        /// <summary>
        /// 记录总数
        /// </summary>
        public static readonly DependencyProperty RecordCountProperty =
            DependencyProperty.Register("RecordCount", typeof(int), typeof(HsPagination),
                new FrameworkPropertyMetadata(0, OnPagingChanged));

        /// <summary>
        /// 是否显示每页条数
        /// </summary>
        public static readonly DependencyProperty PageSizeVisibilityProperty =
            DependencyProperty.Register("PageSizeVisibility", typeof(bool), typeof(HsPagination),
                new FrameworkPropertyMetadata(true, OnPagingChanged));

        private readonly Button previousButton;
        private readonly Button nextButton;
        private readonly TextBlock pageText;
        private readonly TextBlock pageSizeText;

        /// <summary>
        /// 构造：刷新、上一页、页码、下一页、每页条数
        /// </summary>
        public HsPagination()
        {
            Button refreshButton = new Button { Content = "刷新", Margin = new Thickness(2), Padding = new Thickness(6, 0, 6, 0) };
            refreshButton.Click += this.OnRefreshClick;
            this.previousButton = new Button { Content = "上一页", Margin = new Thickness(2), Padding = new Thickness(6, 0, 6, 0) };
            this.previousButton.Click += (sender, e) => this.SelectPage(this.CurrentPageIndex - 1);
            this.nextButton = new Button { Content = "下一页", Margin = new Thickness(2), Padding = new Thickness(6, 0, 6, 0) };
            this.nextButton.Click += (sender, e) => this.SelectPage(this.CurrentPageIndex + 1);
            this.pageText = new TextBlock { Margin = new Thickness(6, 0, 6, 0), VerticalAlignment = VerticalAlignment.Center };
            this.pageSizeText = new TextBlock { Margin = new Thickness(6, 0, 6, 0), VerticalAlignment = VerticalAlignment.Center };

            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(refreshButton);
            panel.Children.Add(this.previousButton);
            panel.Children.Add(this.pageText);
            panel.Children.Add(this.nextButton);
            panel.Children.Add(this.pageSizeText);
            this.Content = panel;
            this.UpdateView();
        }

        /// <summary>
        /// 点了刷新
        /// </summary>
        public event RoutedEventHandler RefreshButtonClick;

        /// <summary>
        /// 用户换了页（事件发出时 CurrentPageIndex 已是新页）
        /// </summary>
        public event PageIndexChangedEventHandler PageIndexChanged;

        /// <summary>
        /// 每页条数
        /// </summary>
        public uint PageSize
        {
            get { return (uint)this.GetValue(PageSizeProperty); }
            set { this.SetValue(PageSizeProperty, value); }
        }

        /// <summary>
        /// 当前页（从 1 开始）
        /// </summary>
        public int CurrentPageIndex
        {
            get { return (int)this.GetValue(CurrentPageIndexProperty); }
            set { this.SetValue(CurrentPageIndexProperty, value); }
        }

        /// <summary>
        /// 记录总数
        /// </summary>
        public int RecordCount
        {
            get { return (int)this.GetValue(RecordCountProperty); }
            set { this.SetValue(RecordCountProperty, value); }
        }

        /// <summary>
        /// 是否显示每页条数
        /// </summary>
        public bool PageSizeVisibility
        {
            get { return (bool)this.GetValue(PageSizeVisibilityProperty); }
            set { this.SetValue(PageSizeVisibilityProperty, value); }
        }

        /// <summary>
        /// 总页数（至少 1）
        /// </summary>
        public int PageCount
        {
            get
            {
                long records = this.RecordCount;
                long size = this.PageSize;
                if (records <= 0 || size == 0)
                {
                    return 1;
                }
                return (int)((records + size - 1) / size);
            }
        }

        private static void OnPagingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HsPagination pagination = (HsPagination)d;
            if (e.Property != CurrentPageIndexProperty)
            {
                pagination.CoerceValue(CurrentPageIndexProperty);
            }
            pagination.UpdateView();
        }

        private static object CoercePageIndex(DependencyObject d, object baseValue)
        {
            HsPagination pagination = (HsPagination)d;
            return Math.Max(1, Math.Min((int)baseValue, pagination.PageCount));
        }

        private void SelectPage(int pageIndex)
        {
            int target = Math.Max(1, Math.Min(pageIndex, this.PageCount));
            if (target == this.CurrentPageIndex)
            {
                return;
            }
            this.SetCurrentValue(CurrentPageIndexProperty, target);
            PageIndexChangedEventHandler handler = this.PageIndexChanged;
            if (handler != null)
            {
                handler(this, new PageIndexChangedEventArgs(this.CurrentPageIndex));
            }
        }

        private void OnRefreshClick(object sender, RoutedEventArgs e)
        {
            RoutedEventHandler handler = this.RefreshButtonClick;
            if (handler != null)
            {
                handler(this, new RoutedEventArgs(null, this));
            }
        }

        private void UpdateView()
        {
            if (this.pageText == null)
            {
                return;
            }
            int pageCount = this.PageCount;
            this.pageText.Text = string.Format("第 {0}/{1} 页  共 {2} 条", this.CurrentPageIndex, pageCount, Math.Max(0, this.RecordCount));
            this.pageSizeText.Text = string.Format("每页 {0} 条", this.PageSize);
            this.pageSizeText.Visibility = this.PageSizeVisibility ? Visibility.Visible : Visibility.Collapsed;
            this.previousButton.IsEnabled = this.CurrentPageIndex > 1;
            this.nextButton.IsEnabled = this.CurrentPageIndex < pageCount;
        }
    }
}
