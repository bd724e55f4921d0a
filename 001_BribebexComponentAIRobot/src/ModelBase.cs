using System;
using System.ComponentModel;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// 模型基类
    /// </summary>
    public abstract class ModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// 属性变更事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 设置属性并触发属性值改变事件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="field"></param>
        /// <param name="value"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        protected bool SetProperty<T>(ref T field, T value, string propertyName = null)
        {
            // object.Equals compares boxed values, so equal strings or decimals raise nothing and
            // return false. A null field and a null value also count as equal.
            if (object.Equals(field, value))
            {
                return false;
            }
            field = value;
            // No name is passed by any setter here, so the event carries a null property name. WPF
            // bindings treat that as "every property changed", which also refreshes computed
            // properties such as ResultModel.Foreground.
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// 触发属性值改变事件
        /// </summary>
        /// <param name="propertyName"></param>
        protected void RaisePropertyChanged(string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 属性值改变事件
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Handlers are invoked synchronously on the caller's thread.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }        
    }
}
