/*
 * Exercises Config, ConfigItem, LicenseHelper and AIRobotConfigHelper against files in a fresh
 * temporary folder for each test instance. The config files hold XML even though they carry a
 * .json extension. The tests open them, query items by slash-separated path, edit them, save and
 * reopen them, and check that a missing file gives an empty config while bad content throws. The
 * helper test moves the process working directory into the temp folder so that the helper's
 * relative data paths resolve there, and it restores the old directory in finally.
 */
using System;
using System.IO;
using System.Xml;
using Bribebex.Engine.AIRobot;
using Xunit;

// AIRobotStatic and the working directory are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bribebex.Engine.AIRobot.Tests
{
    public class ConfigTests : IDisposable
    {
        /// <summary>
        /// Two modules: type1, which has extra attributes and an item nested two levels deep, and
        /// DoMain, which the helper test reads back as a server address.
        /// </summary>
        private const string Xml =
            "<config><module key=\"type1\" value=\"v1\" name=\"n1\">" +
            "<item key=\"pe_times_low\" value=\"5\" no=\"1\" check=\"True\"><item key=\"deep\" value=\"d\"/></item>" +
            "</module><module key=\"DoMain\" value=\"http://127.0.0.1:1\"/></config>";

        /// <summary>
        /// xUnit builds one class instance per test, and the GUID gives each instance its own
        /// folder, so tests do not share files.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "airobot_cfg_" + Guid.NewGuid().ToString("N"));

        public ConfigTests()
        {
            // The data subfolder is created up front because ConfigHelperFallsBackPerFile writes
            // both helper files into it.
            Directory.CreateDirectory(Path.Combine(dir, "data"));
        }

        public void Dispose()
        {
            // A recursive delete removes everything a test wrote, including saved.json, enc.json
            // and the data subfolder.
            Directory.Delete(dir, true);
        }

        private string Write(string name, string content)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, content);
            return path;
        }

        [Fact]
        public void OpenReadsModulesItemsAndAttributesByPath()
        {
            Config config = Config.Open(Write("c.json", Xml));

            Assert.Equal("v1", config.GetItem("type1").Value);
            Assert.Equal("n1", config.GetItem("type1").Name);
            ConfigItem item = config.GetItem("type1/pe_times_low");
            Assert.Equal("5", item.Value);
            Assert.Equal("1", item.GetAttribute("no"));
            Assert.Equal("True", item.GetAttribute("check"));
            // The value attribute is exposed through Value, and the test expects
            // GetAttribute("value") to return null instead of repeating it.
            Assert.Null(item.GetAttribute("value"));
            Assert.Equal("d", config.GetItem("type1/pe_times_low/deep").Value);
            Assert.True(config.HasItem("type1/pe_times_low/deep"));
            // Both a missing leaf and a missing first segment are expected to make HasItem false
            // and GetItem null.
            Assert.False(config.HasItem("type1/missing"));
            Assert.False(config.HasItem("missing/pe_times_low"));
            Assert.Null(config.GetItem("type1/missing"));
        }

        [Fact]
        public void SetItemAndSetItemCopyCreatePathsAndSurviveSaveAndReopen()
        {
            Config config = Config.Open(Write("c.json", Xml));
            // SetItem creates the missing user and type3 levels, and the decimal 12.5m is expected
            // back as the string "12.5" after the reopen.
            config.SetItem("user/type3/max_position", 12.5m);
            config.GetItem("user/type3/max_position").SetAttribute("check", "False");
            // SetItemCopy takes the whole type1 subtree, so copy/pe_times_low/deep is reachable
            // after the save and reopen.
            config.SetItemCopy("copy", config.GetItem("type1"));
            // Setting null still creates the item: the reopened config has user/cleared, but its
            // Value is null.
            config.SetItem("user/cleared", null);
            string saved = Path.Combine(dir, "saved.json");
            config.Save(saved);

            Config reopened = Config.Open(saved);
            Assert.Equal("12.5", reopened.GetItem("user/type3/max_position").Value);
            Assert.Equal("False", reopened.GetItem("user/type3/max_position").GetAttribute("check"));
            Assert.Equal("v1", reopened.GetItem("copy").Value);
            Assert.Equal("d", reopened.GetItem("copy/pe_times_low/deep").Value);
            Assert.Null(reopened.GetItem("user/cleared").Value);
        }

        [Fact]
        public void MissingFileGivesEmptyConfigAndMalformedFileThrows()
        {
            Assert.Empty(Config.Open(Path.Combine(dir, "none.json")).Modules);
            // Truncated XML and JSON content are both expected to throw InvalidDataException
            // instead of giving an empty config.
            Assert.Throws<InvalidDataException>(() => Config.Open(Write("bad.json", "<config><module key=")));
            Assert.Throws<InvalidDataException>(() => Config.Open(Write("json.json", "{\"config\":1}")));
        }

        [Fact]
        public void EncryptedSettingsFileIsDecryptedOnOpen()
        {
            // Encrypting the plain file gives a document whose root is EncryptedData; saving it
            // and finding no "pe_times_low" in the text shows that item keys are not written as
            // plain text.
            XmlDocument encrypted = LicenseHelper.AESEncryptSystemConfig(Write("plain.json", Xml));
            Assert.Equal("EncryptedData", encrypted.DocumentElement.Name);
            string path = Path.Combine(dir, "enc.json");
            encrypted.Save(path);
            Assert.DoesNotContain("pe_times_low", File.ReadAllText(path));

            // Open is expected to recognise the encrypted root and decrypt it before parsing,
            // which yields the same item as the plain file.
            Config config = Config.Open(path);
            Assert.Equal("5", config.GetItem("type1/pe_times_low").Value);
        }

        [Fact]
        public void ConfigHelperFallsBackPerFile()
        {
            // Saved so that finally can put the working directory back even when an assertion
            // fails.
            string cwd = Directory.GetCurrentDirectory();
            Write("data/AIRobot_config.json", Xml);
            // The system file is valid and the user file is not, so the test can show that each
            // file falls back on its own.
            Write("data/AIRobot_user_config.json", "not xml");
            try
            {
                Directory.SetCurrentDirectory(dir);
                AIRobotConfigHelper helper = new AIRobotConfigHelper();
                Assert.Equal("http://127.0.0.1:1", helper.AIRobotConfig.GetItem("DoMain").Value);
                Assert.Empty(helper.AIRobotUserConfig.Modules);

                // The second round swaps the cases: the system file is now missing and the user
                // file is valid, and again only the broken one comes back empty.
                File.Delete(Path.Combine(dir, "data/AIRobot_config.json"));
                Write("data/AIRobot_user_config.json", Xml);
                helper = new AIRobotConfigHelper();
                Assert.Empty(helper.AIRobotConfig.Modules);
                Assert.Equal("v1", helper.AIRobotUserConfig.GetItem("type1").Value);
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
            }
        }
    }
}
