// Stand-in for the host terminal's framework (HSUCF.WPF.WebBrowser): HsWebBrowser and the type of its Browser.
// No browser engine: the stand-in only keeps the address it was asked to load and the scripts it was asked to run.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace HSUCF.WPF.WebBrowser
{
    /// <summary>
    /// 浏览器内核替身：记下要加载的地址和要执行的脚本
    /// </summary>
    public class HsBrowser
    {
        private readonly List<string> scripts = new List<string>();

        /// <summary>
        /// 内核是否已初始化
        /// </summary>
        public bool IsBrowserInitialized { get; internal set; }

        /// <summary>
        /// 最后一次要求加载的地址
        /// </summary>
        public string Address { get; private set; }

        /// <summary>
        /// 要求执行过的脚本（按先后）
        /// </summary>
        public IReadOnlyList<string> Scripts
        {
            get
            {
                lock (this.scripts)
                {
                    return this.scripts.ToArray();
                }
            }
        }

        /// <summary>
        /// 加载页面
        /// </summary>
        public void Load(string url)
        {
            this.Address = url;
        }

        /// <summary>
        /// 执行脚本（不等结果）
        /// </summary>
        public void ExecuteJavaScriptAsync(string script)
        {
            lock (this.scripts)
            {
                this.scripts.Add(script);
            }
        }
    }

    /// <summary>
    /// 网页控件：加载后创建 Browser 并发出 AfterBrowserCreated
    /// </summary>
    public class HsWebBrowser : Control, IDisposable
    {
        private string startUrl;
        private bool disposed;

        /// <summary>
        /// 构造
        /// </summary>
        public HsWebBrowser()
        {
            this.Loaded += this.OnLoaded;
        }

        /// <summary>
        /// 浏览器创建后
        /// </summary>
        public event EventHandler AfterBrowserCreated;

        /// <summary>
        /// 浏览器（控件加载前及释放后为 null）
        /// </summary>
        public HsBrowser Browser { get; private set; }

        /// <summary>
        /// 起始页；浏览器已创建时立即加载
        /// </summary>
        public string StartUrl
        {
            get
            {
                return this.startUrl;
            }
            set
            {
                this.startUrl = value;
                if (this.Browser != null && value != null)
                {
                    this.Browser.Load(value);
                }
            }
        }

        /// <summary>
        /// 释放浏览器
        /// </summary>
        public void Dispose()
        {
            this.disposed = true;
            this.Loaded -= this.OnLoaded;
            if (this.Browser != null)
            {
                this.Browser.IsBrowserInitialized = false;
                this.Browser = null;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (this.disposed || this.Browser != null)
            {
                return;
            }
            this.Browser = new HsBrowser();
            this.Browser.IsBrowserInitialized = true;
            if (this.startUrl != null)
            {
                this.Browser.Load(this.startUrl);
            }
            EventHandler handler = this.AfterBrowserCreated;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
