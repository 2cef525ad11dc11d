// Stand-in for the engine's config file (Quasar.GameUtils.Config): named sections of parameters saved as XML.
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Storage;
using Quasar.GameUtils.Storage;

namespace Quasar.GameUtils.Config
{
    /// <summary>
    /// One named value of a config section.
    /// </summary>
    public abstract class ConfigParameter
    {
        /// <summary>Creates a parameter with a name.</summary>
        protected ConfigParameter(string name)
        {
            Name = name;
        }

        /// <summary>The parameter name.</summary>
        public string Name { get; }

        /// <summary>Creates a boolean parameter.</summary>
        public static ConfigParameter<bool> CreateBoolParameter(string name, bool defaultValue)
        {
            return new ConfigParameter<bool>(name, defaultValue);
        }

        /// <summary>The value as text.</summary>
        internal abstract string ValueText { get; }

        /// <summary>Reads the value from text (the default when it cannot be read).</summary>
        internal abstract void ReadValue(string text);

        /// <summary>Sets the value back to the default.</summary>
        internal abstract void ResetToDefault();
    }

    /// <summary>
    /// A config parameter holding a value of type T.
    /// </summary>
    public class ConfigParameter<T> : ConfigParameter
    {
        /// <summary>Creates a parameter with its default value.</summary>
        public ConfigParameter(string name, T defaultValue)
            : base(name)
        {
            DefaultValue = defaultValue;
            Value = defaultValue;
        }

        /// <summary>The default value.</summary>
        public T DefaultValue { get; }

        /// <summary>The current value.</summary>
        public T Value { get; set; }

        internal override string ValueText
        {
            get { return System.Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture); }
        }

        internal override void ReadValue(string text)
        {
            try
            {
                Value = (T)System.Convert.ChangeType(text, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (System.FormatException)
            {
                Value = DefaultValue;
            }
        }

        internal override void ResetToDefault()
        {
            Value = DefaultValue;
        }
    }

    /// <summary>
    /// A named group of parameters in a config file.
    /// </summary>
    public class ConfigSection
    {
        private readonly List<ConfigParameter> items = new List<ConfigParameter>();

        /// <summary>Creates a section with a name.</summary>
        public ConfigSection(string name)
        {
            Name = name;
        }

        /// <summary>The section name.</summary>
        public string Name { get; }

        /// <summary>The parameters.</summary>
        internal List<ConfigParameter> Items
        {
            get { return items; }
        }

        /// <summary>Adds a parameter.</summary>
        public void AddItem(ConfigParameter parameter)
        {
            items.Add(parameter);
        }

        /// <summary>The parameter with this name and value type, or null.</summary>
        public ConfigParameter<T> GetItem<T>(string name)
        {
            foreach (ConfigParameter parameter in items)
            {
                if (parameter.Name == name && parameter is ConfigParameter<T>)
                {
                    return (ConfigParameter<T>)parameter;
                }
            }
            return null;
        }

        /// <summary>Copies the live state into the parameters (before saving).</summary>
        protected virtual void Gather()
        {
        }

        /// <summary>Pushes the parameters into the live state (after loading).</summary>
        public virtual void Apply()
        {
        }

        internal void RunGather()
        {
            Gather();
        }
    }

    /// <summary>
    /// A config file of sections, saved as XML in the save folder.
    /// </summary>
    public class ConfigFile
    {
        private readonly List<ConfigSection> sections = new List<ConfigSection>();

        /// <summary>Creates a config file with its file name and XML root name.</summary>
        public ConfigFile(string fileName, string rootName)
        {
            FileName = fileName;
            RootName = rootName;
        }

        /// <summary>The file name in the save folder.</summary>
        public string FileName { get; }

        /// <summary>The XML root element name.</summary>
        public string RootName { get; }

        /// <summary>Adds a section.</summary>
        public void AddItem(ConfigSection section)
        {
            sections.Add(section);
        }

        /// <summary>Gathers the live state and writes the file (deferred while saving is disabled).</summary>
        public void Save()
        {
            Gather();
            XDocument doc = new XDocument(new XElement(RootName));
            foreach (ConfigSection section in sections)
            {
                XElement sectionElement = new XElement("Section", new XAttribute("name", section.Name));
                foreach (ConfigParameter parameter in section.Items)
                {
                    sectionElement.Add(new XElement("Parameter",
                        new XAttribute("name", parameter.Name),
                        new XAttribute("value", parameter.ValueText)));
                }
                doc.Root.Add(sectionElement);
            }
            StorageManager.Instance.Post((container, parameters) => Write(container, doc));
        }

        /// <summary>Reads the file (defaults for whatever is missing) and applies it.</summary>
        public void Load()
        {
            foreach (ConfigSection section in sections)
            {
                foreach (ConfigParameter parameter in section.Items)
                {
                    parameter.ResetToDefault();
                }
            }
            StorageManager.Instance.Exec(Read);
            Apply();
        }

        /// <summary>Gathers the live state of every section.</summary>
        protected virtual void Gather()
        {
            foreach (ConfigSection section in sections)
            {
                section.RunGather();
            }
        }

        /// <summary>Applies every section.</summary>
        public virtual void Apply()
        {
            foreach (ConfigSection section in sections)
            {
                section.Apply();
            }
        }

        private void Write(StorageContainer container, XDocument doc)
        {
            using (Stream stream = container.CreateFile(FileName))
            {
                doc.Save(stream);
            }
        }

        private void Read(StorageContainer container, object parameters)
        {
            if (!container.FileExists(FileName))
            {
                return;
            }
            XDocument doc;
            using (Stream stream = container.OpenFile(FileName, FileMode.Open))
            {
                doc = XDocument.Load(stream);
            }
            foreach (XElement sectionElement in doc.Root.Elements("Section"))
            {
                ConfigSection section = sections.Find(s => s.Name == (string)sectionElement.Attribute("name"));
                if (section == null)
                {
                    continue;
                }
                foreach (XElement parameterElement in sectionElement.Elements("Parameter"))
                {
                    ConfigParameter parameter = section.Items.Find(p => p.Name == (string)parameterElement.Attribute("name"));
                    if (parameter != null)
                    {
                        parameter.ReadValue((string)parameterElement.Attribute("value") ?? string.Empty);
                    }
                }
            }
        }
    }
}
