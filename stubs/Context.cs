// Stand-in for Spring.NET's application context (Spring.Core), which no registry serves here.
// It reads the object definitions named in the host config's spring/context section, builds each
// object once on first request and sets its properties, resolving refs to other objects.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Xml;

namespace Spring.Context
{
    public interface IApplicationContext
    {
        object this[string name] { get; }
    }
}

namespace Spring.Objects.Factory
{
    /// <summary>
    /// An object that makes the object its refs stand for.
    /// </summary>
    public interface IFactoryObject
    {
        object GetObject();
    }
}

namespace Spring.Context.Support
{
    using Spring.Objects.Factory;

    /// <summary>
    /// Handler of the host config's spring/context section: hands its XML to the registry.
    /// </summary>
    public class ContextHandler : IConfigurationSectionHandler
    {
        /// <summary>
        /// This stub returns the section's XML unchanged and ignores parent and configContext;
        /// Spring.NET's own handler builds the application context from the section instead.
        /// </summary>
        public object Create(object parent, object configContext, XmlNode section)
        {
            return section;
        }
    }

    public static class ContextRegistry
    {
        private static XmlApplicationContext _context;

        public static IApplicationContext GetContext()
        {
            lock (typeof(ContextRegistry))
            {
                if (_context == null)
                {
                    XmlNode section = (XmlNode)ConfigurationManager.GetSection("spring/context");
                    if (section == null)
                        throw new ConfigurationErrorsException("No spring/context section in the host config.");
                    _context = new XmlApplicationContext(section.SelectNodes("resource/@uri"));
                }
                return _context;
            }
        }
    }

    internal class XmlApplicationContext : IApplicationContext
    {
        private readonly Dictionary<string, XmlElement> _definitions = new Dictionary<string, XmlElement>();
        private readonly Dictionary<string, object> _objects = new Dictionary<string, object>();

        public XmlApplicationContext(XmlNodeList uris)
        {
            foreach (XmlNode uri in uris)
            {
                XmlDocument doc = new XmlDocument();
                using (Stream stream = Open(uri.Value))
                    doc.Load(stream);
                foreach (XmlElement definition in doc.DocumentElement.GetElementsByTagName("object"))
                    _definitions.Add(definition.GetAttribute("id"), definition);
            }
        }

        /// <summary>
        /// Opens assembly://AssemblyName/Namespace/file.xml (an embedded resource) or a file path.
        /// </summary>
        private static Stream Open(string uri)
        {
            const string prefix = "assembly://";
            if (!uri.StartsWith(prefix))
                return File.OpenRead(uri);

            string[] parts = uri.Substring(prefix.Length).Split('/');
            string resource = parts[1] + "." + parts[2];
            Stream stream = System.Reflection.Assembly.Load(parts[0]).GetManifestResourceStream(resource);
            if (stream == null)
                throw new ConfigurationErrorsException("Resource not found: " + uri);
            return stream;
        }

        public object this[string name]
        {
            get
            {
                lock (_objects)
                {
                    object result = GetObject(name);
                    IFactoryObject factory = result as IFactoryObject;
                    return factory != null ? factory.GetObject() : result;
                }
            }
        }

        private object GetObject(string name)
        {
            object instance;
            if (_objects.TryGetValue(name, out instance))
                return instance;

            XmlElement definition;
            if (!_definitions.TryGetValue(name, out definition))
                throw new KeyNotFoundException("No object named '" + name + "' is defined.");

            Type type = Type.GetType(definition.GetAttribute("type"), true);
            instance = Activator.CreateInstance(type);
            // This stub caches each object as a singleton, whatever its definition says;
            // Spring.NET honours singleton="false" and builds a new object on each request.
            _objects[name] = instance;

            foreach (XmlElement property in definition.GetElementsByTagName("property"))
            {
                System.Reflection.PropertyInfo info = type.GetProperty(property.GetAttribute("name"));
                if (info == null)
                    throw new ConfigurationErrorsException(type + " has no property " + property.GetAttribute("name"));
                object value;
                if (property.HasAttribute("ref"))
                    value = this[property.GetAttribute("ref")];
                else if (info.PropertyType == typeof(string[]))
                    value = property.GetAttribute("value").Split(',');
                else
                    value = Convert.ChangeType(property.GetAttribute("value"), info.PropertyType);
                info.SetValue(instance, value, null);
            }
            return instance;
        }
    }
}
