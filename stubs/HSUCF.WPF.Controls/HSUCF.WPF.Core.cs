// Stand-in for the host terminal's framework (HSUCF.WPF.Core): ViewModelBase, RelayCommand, AppConfig,
// only the members the component uses.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Input;

namespace HSUCF.WPF.Core
{
    /// <summary>
    /// 视图模型基类：属性值按属性名存放，值变化时发出 PropertyChanged
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// 属性值变化
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 读属性值，如 GetValue(() => Name)；未设置过时返回 default(T)
        /// </summary>
        protected T GetValue<T>(Expression<Func<T>> propertySelector)
        {
            string name = GetPropertyName(propertySelector);
            lock (this.values)
            {
                object value;
                return this.values.TryGetValue(name, out value) ? (T)value : default(T);
            }
        }

        /// <summary>
        /// 写属性值，如 SetValue(() => Name, value)；值不同才通知
        /// </summary>
        protected void SetValue<T>(Expression<Func<T>> propertySelector, T value)
        {
            string name = GetPropertyName(propertySelector);
            lock (this.values)
            {
                object old;
                T current = this.values.TryGetValue(name, out old) ? (T)old : default(T);
                if (EqualityComparer<T>.Default.Equals(current, value))
                {
                    return;
                }
                this.values[name] = value;
            }
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        private static string GetPropertyName<T>(Expression<Func<T>> propertySelector)
        {
            if (propertySelector == null)
            {
                throw new ArgumentNullException(nameof(propertySelector));
            }
            Expression body = propertySelector.Body;
            UnaryExpression unary = body as UnaryExpression;
            if (unary != null)
            {
                body = unary.Operand;
            }
            MemberExpression member = body as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("The expression must read a property, e.g. () => Name.", nameof(propertySelector));
            }
            return member.Member.Name;
        }
    }

    /// <summary>
    /// 无参数命令（总是可执行）
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action execute;

        /// <summary>
        /// 构造命令
        /// </summary>
        public RelayCommand(Action execute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }
            this.execute = execute;
        }

        /// <summary>
        /// 可执行状态不会变化，不发出此事件
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            this.execute();
        }
    }

    /// <summary>
    /// 带参数命令（总是可执行）；参数不是 T 时传 default(T)
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;

        /// <summary>
        /// 构造命令
        /// </summary>
        public RelayCommand(Action<T> execute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }
            this.execute = execute;
        }

        /// <summary>
        /// 可执行状态不会变化，不发出此事件
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            this.execute(parameter is T ? (T)parameter : default(T));
        }
    }

    /// <summary>
    /// 宿主配置
    /// </summary>
    public static class AppConfig
    {
        /// <summary>
        /// 日期格式
        /// </summary>
        public static string DateFormat = "yyyyMMdd";

        /// <summary>
        /// 成交/委托/持仓时间的显示格式
        /// </summary>
        public static string TradeOrderDateTimeFormat = "HH:mm:ss";

        /// <summary>
        /// 宿主界面文字表
        /// </summary>
        public static class RichTextResourceTag
        {
            /// <summary>
            /// 按键取界面文字；宿主的文字表不在此处，键原样返回
            /// </summary>
            public static string GetUIMessage(string key)
            {
                return key;
            }
        }
    }
}
