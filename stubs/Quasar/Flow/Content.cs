// Stand-in for the engine's content loading (Quasar.ContentPipeline, Quasar.Global): XML files under the app's Content/ folder.
using System;
using System.IO;

namespace Quasar.ContentPipeline
{
    /// <summary>
    /// The text of an XML content file.
    /// </summary>
    public class XmlSource
    {
        /// <summary>Creates a source holding XML text.</summary>
        public XmlSource(string xmlCode)
        {
            XmlCode = xmlCode;
        }

        /// <summary>The XML text.</summary>
        public string XmlCode { get; }
    }

    /// <summary>
    /// Loads content by name: XmlSource from Content/&lt;name&gt;.xml; any other type as a plain new instance.
    /// </summary>
    public class ContentManager
    {
        /// <summary>The content folder (Content/ beside the application by default).</summary>
        public string RootDirectory { get; set; } = Path.Combine(AppContext.BaseDirectory, "Content");

        /// <summary>Loads a content item by name (no extension).</summary>
        public T Load<T>(string name)
        {
            if (typeof(T) == typeof(XmlSource))
            {
                string path = Path.Combine(RootDirectory, name + ".xml");
                return (T)(object)new XmlSource(File.ReadAllText(path));
            }
            return (T)Activator.CreateInstance(typeof(T));
        }
    }
}

namespace Quasar.Global
{
    /// <summary>
    /// Finds content folders.
    /// </summary>
    public static class DirectoryManager
    {
        /// <summary>The content folder with this relative path, or null if it does not exist.</summary>
        public static DirectoryInfo GetDirectory(string path)
        {
            DirectoryInfo dir = new DirectoryInfo(Path.Combine(Engine.ContentManager.RootDirectory, path));
            return dir.Exists ? dir : null;
        }
    }
}
