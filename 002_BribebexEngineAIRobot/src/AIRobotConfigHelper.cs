/*
 * Loads two settings files, data/AIRobot_config.json and data/AIRobot_user_config.json, when
 * constructed and exposes each as a settable Config property.
 */
using Bribebex.Engine.AIRobot;

namespace Bribebex.Engine.AIRobot
{
    public class AIRobotConfigHelper
    {
       

        public AIRobotConfigHelper()
        {
            // Each file loads on its own; any exception from Config.Open leaves that property as a
            // new Config, so loading never makes the constructor throw.
            try
            {
                this.AIRobotConfig = Config.Open("data/AIRobot_config.json");
            }
            catch
            {
                this.AIRobotConfig = new Config();
            }

            try
            {
                this.AIRobotUserConfig = Config.Open("data/AIRobot_user_config.json");
            }
            catch
            {
                this.AIRobotUserConfig = new Config();
            }
        }
        private Config _AIRobotConfig;
        public Config AIRobotConfig
        {
            get
            {
                return this._AIRobotConfig;
            }
            set
            {
                this._AIRobotConfig = value;
            }
        }
        private Config _AIRobotUserConfig;
        public Config AIRobotUserConfig
        {
            get
            {
                return this._AIRobotUserConfig;
            }
            set
            {
                this._AIRobotUserConfig = value;
            }
        }


    }
}
