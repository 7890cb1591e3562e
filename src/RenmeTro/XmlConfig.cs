namespace RenmeTro
{
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// Settings kept in a plain XML file, one element a key under the config root.
    /// </summary>
    public class XmlConfig
    {
        private XmlDocument document;

        /// <summary>
        /// With create false it reads the file at path and throws when it is missing or not XML;
        /// with create true it starts an empty document.
        /// </summary>
        public XmlConfig(string path, bool create)
        {
            this.document = new XmlDocument();
            if (create)
            {
                this.document.AppendChild(this.document.CreateElement("config"));
            }
            else
            {
                this.document.Load(path);
            }
            this.Settings = new XmlConfigSettings(this.document.DocumentElement);
        }

        public XmlConfigSettings Settings { get; private set; }

        public void Save(string path)
        {
            this.document.Save(path);
        }
    }

    public class XmlConfigSettings
    {
        private XmlElement root;

        public XmlConfigSettings(XmlElement root)
        {
            this.root = root;
        }

        public XmlConfigEntry this[string key]
        {
            get { return new XmlConfigEntry(this.root, key); }
        }
    }

    /// <summary>
    /// Reading throws when the key is missing or its text does not parse; writing adds the key
    /// when it is new.
    /// </summary>
    public class XmlConfigEntry
    {
        private XmlElement root;
        private string key;

        public XmlConfigEntry(XmlElement root, string key)
        {
            this.root = root;
            this.key = key;
        }

        public int intValue
        {
            get { return XmlConvert.ToInt32(this.text); }
            set { this.text = XmlConvert.ToString(value); }
        }

        public bool boolValue
        {
            get { return XmlConvert.ToBoolean(this.text); }
            set { this.text = XmlConvert.ToString(value); }
        }

        private string text
        {
            get
            {
                XmlElement element = this.root[this.key];
                if (element == null)
                {
                    throw new KeyNotFoundException(this.key);
                }
                return element.InnerText;
            }
            set
            {
                XmlElement element = this.root[this.key] ?? (XmlElement)this.root.AppendChild(this.root.OwnerDocument.CreateElement(this.key));
                element.InnerText = value;
            }
        }
    }
}
