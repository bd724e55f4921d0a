/*
 * Wraps a strategy key and its selected flag for binding. At construction it fills Remark with one
 * of three localized strings, chosen by the numeric range of the key. Key has to be assigned
 * before Init runs, because Init reads the field.
 */
using System;
using System.Text;
using IUVCommon;
using System.ComponentModel;
using System.Windows;
using Bribebex.Engine.AIRobot;
using System.Collections.Concurrent;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// 可选策略模型
    /// </summary>
    public class StrategyModel : ModelBase
    {
        private string key;
        private bool isChecked;
        private string remark;

        /// <summary>
        /// 构造可选策略模型
        /// </summary>
        /// <param name="key">策略key</param>
        /// <param name="isChecked">策略是否选用</param>
        public StrategyModel(string key, bool isChecked)
        {
            Key = key;
            IsChecked = isChecked;
            Init();
        }
        private void Init()
        {
            try
            {
                // If the key is null, is not an integer, or overflows Int32, Parse throws. The
                // empty catch below then leaves Remark null.
                int str = Int32.Parse(key);
                // Keys 1–20 take the first string. Keys 21–40, 61–80 and 121–140 take the second.
                // Keys 41–60, 81–120 and 141–180 take the third. For example, "70" takes the
                // second and "100" the third. Keys of 0 or less, or 181 and above, match no
                // branch, and Remark stays null.
                if (str > 0 && str < 21)
                {
                    Remark = LanguageHandler.GetString("Strategy_12346");
                }
                else  if (str > 20 && str < 41 || str > 60 && str <81 || str >120 && str <141)
                {
                    Remark = LanguageHandler.GetString("Strategy_12406");
                }
                else if (str > 40 && str < 61 || str > 80 && str < 121 || str >140 && str <181)
                {
                    Remark = LanguageHandler.GetString("Strategy_12468");
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 获取或设置key
        /// </summary>
        public string Key
        {
            get { return key; }
            // Changing Key after construction does not run Init again, so Remark keeps the text
            // chosen for the first key.
            set { SetProperty(ref key, value); }
        }

        /// <summary>
        /// 获取或设置备注
        /// </summary>
        public string Remark
        {
            get { return remark; }
            set { SetProperty(ref remark, value); }
        }

        /// <summary>
        /// 获取或设置是否选用
        /// </summary>
        public bool IsChecked
        {
            get { return isChecked; }
            set { SetProperty(ref isChecked, value); }
        }
    }
}
