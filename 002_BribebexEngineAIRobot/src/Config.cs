/*
 * Reads, writes and navigates a two-level XML configuration tree. The root holds modules
 * (ConfigItem), and each module holds nested items. Open loads a file, decrypts it through
 * LicenseHelper.AESDecryptSystemConfig when the root element is EncryptedData, and then
 * deserializes it. Save writes the tree back as plain XML. Paths are slash-separated keys: the
 * first segment is matched against Modules and each further segment against the Items of the node
 * before it. The indexers create any missing node they are asked for, while HasItem only looks.
 * GetItem therefore checks HasItem before walking, and SetItem builds missing nodes along the way.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using System.Xml;

namespace Bribebex.Engine.AIRobot
{
    /// <summary>
    /// 系统配置器
    /// </summary>
    [XmlRoot("config")]
    public class Config
    {
        /// <summary>
        /// Each &lt;module&gt; element directly under &lt;config&gt; becomes one entry, whose key
        /// is the first segment of a path.
        /// </summary>
        [XmlElement("module")]
        public List<ConfigItem> Modules { get; set; }

        public Config()
        {
            this.Modules = new List<ConfigItem>();
        }

        /// <summary>
        /// 根据文件地址打开配置器
        /// </summary>
        /// <param name="path">文件地址</param>
        /// <returns></returns>
        public static Config Open(string path)
        {
            // A missing file is not an error; the caller gets an empty Config with no modules.
            if (!File.Exists(path))
            {
                return new Config();
            }
            try
            {
                //读取配置文件原始内容
                XmlDocument doc = new XmlDocument();
                // With a null resolver, Load does not fetch external DTDs or entities that the
                // file refers to.
                doc.XmlResolver = null;
                doc.Load(path);
                // An encrypted file is recognized only by its root element name. The decrypted
                // document then takes the place of doc before deserialization.
                if (doc.DocumentElement.Name == "EncryptedData")
                {
                    //如果整个文档被加密了，那么解密到明文
                    doc = LicenseHelper.AESDecryptSystemConfig(doc);
                }
                XmlSerializer serializ = new XmlSerializer(typeof(Config));
                // The plain and decrypted cases share this single path: the document is turned
                // back into text via InnerXml, encoded as UTF-8 and deserialized.
                using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(doc.InnerXml)))
                {
                    var config = serializ.Deserialize(ms) as Config;
                    return config;
                }
            }
            catch
            {
                // Every failure (malformed XML, failed decryption, schema mismatch) becomes
                // InvalidDataException naming the path. The caught exception is not attached as
                // the inner exception.
                throw new System.IO.InvalidDataException(string.Format("{0}的格式不被支持！", path));
            }
        }

        /// <summary>
        /// 将当前配置保存到指定文件
        /// </summary>
        /// <param name="path"></param>
        public void Save(string path)
        {
            XmlSerializer serializ = new XmlSerializer(typeof(Config));
            // StreamWriter overwrites any existing file. Output is plain XML, so a file opened
            // encrypted is saved unencrypted.
            using (StreamWriter sw = new StreamWriter(path))
            {
                serializ.Serialize(sw, this);
            }
        }

        /// <summary>
        /// 获取指定模块配置
        /// </summary>
        /// <param name="key">模块名称</param>
        /// <returns></returns>
        public ConfigItem this[string key]
        {
            get
            {
                // Matching is exact and case-sensitive, and the first match wins. On a miss a new
                // module is appended, so merely reading through this indexer changes Modules and
                // what Save writes.
                var item = Modules.Find(x => x.Key == key);
                if (item == null)
                {
                    item = new ConfigItem { Key = key };
                    Modules.Add(item);
                }
                return item;
            }
        }

        /// <summary>
        /// 检索路径对应的子项是否已经存在
        /// </summary>
        /// <param name="path">路径</param>
        /// <returns></returns>
        public bool HasItem(string path)
        {
            var key = path;
            // Example: "a/b/c" gives key "a" and p = 1, so module a is looked up and "b/c" is
            // checked inside it. "a" gives p = -1, so only module a's presence is tested.
            var p = path.IndexOf("/");
            if (p >= 0)
            {
                key = path.Substring(0, p);
            }
            var item = Modules.Find(x => x.Key == key);
            if (item != null)
            {
                if (p >= 0)
                {
                    path = path.Substring(p + 1);
                    return item.HasItem(path);
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 获取指定路径对应的子项
        /// </summary>
        /// <param name="path">路径</param>
        /// <returns></returns>
        public ConfigItem GetItem(string path)
        {
            // HasItem runs first so the creating indexers below only ever find existing nodes. A
            // missing path returns null and leaves the tree unchanged.
            if (HasItem(path))
            {
                string[] keys = path.Split('/');
                var item = this[keys[0]];
                for (int i = 1; i < keys.Length; i++)
                {
                    item = item[keys[i]];
                }
                return item;
            }
            return null;
        }

        /// <summary>
        /// 设置指定路径对应的子项的值
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="value">值</param>
        /// <returns>子项</returns>
        public ConfigItem SetItem(string path, object value)
        {
            // Every missing segment is created along the way. For example, SetItem("x/y", 5) on an
            // empty config adds module x, then item y with Value "5".
            string[] keys = path.Split('/');
            var item = this[keys[0]];
            for (int i = 1; i < keys.Length; i++)
            {
                item = item[keys[i]];
            }
            // A null value clears Value to null; any other value is stored as its ToString() text.
            item.Value = value != null ? value.ToString() : null;
            return item;
        }

        /// <summary>
        /// 拷贝节点树
        /// </summary>
        /// <param name="path">节点root路径</param>
        /// <param name="item">拷贝的源节点root</param>
        public void SetItemCopy(string path, ConfigItem item)
        {
            // A null source copies nothing.
            if (item == null)
            {
                return;
            }
            // Children are copied depth-first, each under path plus "/" plus its own key. The
            // node's own value is set last, and that step also creates the destination node when
            // it has no children. Only Key and Value are copied; Name and extra attributes are
            // not.
            foreach (ConfigItem child in item.Items)
            {
                SetItemCopy(path + "/" + child.Key, child);
            }
            this.SetItem(path, item.Value);
        }
    }

    /// <summary>
    /// A tree node serialized as an item element with key, value and name attributes, nested item
    /// children and any other attributes.
    /// </summary>
    public class ConfigItem
    {
        [XmlAttribute("key")]
        public string Key { get; set; }

        [XmlAttribute("value")]
        public string Value { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlElement("item")]
        public List<ConfigItem> Items { get; set; }


        /// <summary>
        /// Every attribute that is not mapped to key, value or name lands here, so the serializer
        /// writes unknown attributes back out on Save.
        /// </summary>
        [XmlAnyAttribute()]
        public List<XmlAttribute> Attributes { get; set; }

        public ConfigItem()
        {
            this.Items = new List<ConfigItem>();
            this.Attributes = new List<XmlAttribute>();
        }

        public string GetAttribute(string name)
        {
            // Returns the value of the first attribute with exactly this name, or null if there is
            // none.
            var attr = this.Attributes.Find(x => x.Name == name);
            if (attr != null)
            {
                return attr.Value;
            }
            return null;
        }

        public void SetAttribute(string name, string value)
        {
            var attr = this.Attributes.Find(x => x.Name == name);
            if (attr != null)
            {
                attr.Value = value;
            }
            else
            {
                // An XmlAttribute cannot be created without an owner document, so a new
                // XmlDocument is used only as the factory.
                var doc = new XmlDocument();
                attr = doc.CreateAttribute(name);
                attr.Value = value;
                this.Attributes.Add(attr);
            }
        }

        /// <summary>
        /// 获取当前子项中的指定子项
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public ConfigItem this[string key]
        {
            get
            {
                // Like Config's indexer, a miss appends a new child, so lookups grow Items.
                var item = Items.Find(x => x.Key == key);
                if (item == null)
                {
                    item = new ConfigItem { Key = key };
                    Items.Add(item);
                }
                return item;
            }
        }

        /// <summary>
        /// 检索当前配置节点下路径对应的子项是否已经存在
        /// </summary>
        /// <param name="path">路径</param>
        /// <returns></returns>
        public bool HasItem(string path)
        {
            // Splits the path the same way as Config.HasItem, but relative to this node's Items,
            // and recurses until no "/" is left.
            var key = path;
            var p = path.IndexOf("/");
            if (p >= 0)
            {
                key = path.Substring(0, p);
            }
            var item = Items.Find(x => x.Key == key);
            if (item != null)
            {
                if (p >= 0)
                {
                    path = path.Substring(p + 1);
                    return item.HasItem(path);
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }
    }
}
