// Stand-in for Windows Management Instrumentation (System.Management), which Mono does not
// implement off Windows. It answers simple WQL queries and object paths from a repository file:
// the path in the environment variable WMI_REPOSITORY, else repository.xml beside this assembly.
// Each element under the repository's root is one instance named for its class; each child
// element is a property whose text is converted to the System type named in its type attribute
// (String without one; an array type holds one <v> child per item; no text holds null).
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace System.Management
{
    public enum ManagementStatus
    {
        NotFound = unchecked((int)0x80041002),
        InvalidClass = unchecked((int)0x80041010),
        InvalidQuery = unchecked((int)0x80041017)
    }

    public class ManagementException : SystemException
    {
        public ManagementException(ManagementStatus errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public ManagementStatus ErrorCode { get; private set; }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string query)
        {
            QueryString = query;
        }

        public string QueryString { get; private set; }
    }

    public class PropertyData
    {
        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Value is internal and read-only in this stub, unlike the library's PropertyData.Value,
        /// which is public and settable, so callers outside this assembly reach values only through
        /// the ManagementObject indexer.
        /// </summary>
        internal object Value { get; private set; }
    }

    /// <summary>
    /// Only enumeration is public in this stub, while the library's collection also has a Count and
    /// an indexer by property name.
    /// </summary>
    public class PropertyDataCollection : IEnumerable
    {
        internal readonly List<PropertyData> items;

        internal PropertyDataCollection(IEnumerable<PropertyData> items)
        {
            this.items = items.ToList();
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        /// <summary>The property of that name in any letter case, or null.</summary>
        internal PropertyData Find(string name)
        {
            return items.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class ManagementObject
    {
        private readonly string path;

        public ManagementObject(string path)
        {
            this.path = path;
        }

        internal ManagementObject(string className, PropertyDataCollection properties)
        {
            ClassName = className;
            Properties = properties;
        }

        internal string ClassName { get; private set; }

        public PropertyDataCollection Properties { get; private set; }

        /// <summary>Reads the instance that the path Class.Key='value' names.</summary>
        public void Get()
        {
            // Only a bare Class.Key=value path is understood here, and this stub reports anything
            // else as NotFound, whereas the library also accepts paths with a server or namespace
            // prefix and keys joined by commas.
            Match m = Regex.Match(path ?? "", @"^\s*(\w+)\.(\w+)\s*=\s*(['""]?)(.*)\3\s*$");
            ManagementObject found = m.Success
                ? Repository.Instances(m.Groups[1].Value).FirstOrDefault(o => Repository.Matches(o, m.Groups[2].Value, m.Groups[4].Value))
                : null;
            if (found == null)
            {
                throw new ManagementException(ManagementStatus.NotFound, "Not found: " + path);
            }
            ClassName = found.ClassName;
            Properties = found.Properties;
        }

        /// <summary>
        /// This stub gives the indexer only a getter, while the library's indexer can also set a
        /// property.
        /// </summary>
        public object this[string propertyName]
        {
            get
            {
                if (Properties == null)
                {
                    Get();
                }
                PropertyData p = Properties.Find(propertyName);
                if (p == null)
                {
                    throw new ManagementException(ManagementStatus.NotFound, "Not found: " + propertyName);
                }
                return p.Value;
            }
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public int Count
        {
            get { return objects.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }

        /// <summary>The repository's instances are plain objects, so there is nothing to release.</summary>
        public void Dispose()
        {
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly ObjectQuery query;

        public ManagementObjectSearcher(ObjectQuery query)
        {
            this.query = query;
        }

        /// <summary>Runs SELECT * | P1, P2 FROM Class [WHERE P = v [AND P = v]...] against the repository.</summary>
        public ManagementObjectCollection Get()
        {
            // Only this WQL subset is understood, with equality tests joined by AND and no OR,
            // other operators or keywords, and anything else throws InvalidQuery, where WMI
            // accepts far more.
            Match m = Regex.Match(query.QueryString ?? "", @"^\s*SELECT\s+(?<props>\*|\w+(\s*,\s*\w+)*)\s+FROM\s+(?<cls>\w+)(\s+WHERE\s+(?<where>.+?))?\s*$", RegexOptions.IgnoreCase);
            if (!m.Success)
            {
                throw new ManagementException(ManagementStatus.InvalidQuery, "Invalid query: " + query.QueryString);
            }
            var conditions = new List<Match>();
            if (m.Groups["where"].Success)
            {
                foreach (string condition in Regex.Split(m.Groups["where"].Value, @"\s+AND\s+", RegexOptions.IgnoreCase))
                {
                    Match c = Regex.Match(condition, @"^\s*(\w+)\s*=\s*(['""]?)(.*?)\2\s*$");
                    if (!c.Success)
                    {
                        throw new ManagementException(ManagementStatus.InvalidQuery, "Invalid query: " + query.QueryString);
                    }
                    conditions.Add(c);
                }
            }
            string className = m.Groups["cls"].Value;
            List<ManagementObject> instances = Repository.Instances(className);
            // A class with no instances in the repository is reported as InvalidClass in this
            // stub, where WMI returns an empty collection for a known class that has none.
            if (instances.Count == 0)
            {
                throw new ManagementException(ManagementStatus.InvalidClass, "Invalid class: " + className);
            }
            string props = m.Groups["props"].Value;
            string[] selected = props.Split(',').Select(p => p.Trim()).ToArray();
            return new ManagementObjectCollection(instances
                .Where(o => conditions.All(c => Repository.Matches(o, c.Groups[1].Value, c.Groups[3].Value)))
                .Select(o => props == "*" ? o : new ManagementObject(o.ClassName, new PropertyDataCollection(
                    o.Properties.items.Where(p => selected.Contains(p.Name, StringComparer.OrdinalIgnoreCase)))))
                .ToList());
        }

        /// <summary>The query is answered from a file that Get has already closed, so there is nothing to release.</summary>
        public void Dispose()
        {
        }
    }

    internal static class Repository
    {
        internal static List<ManagementObject> Instances(string className)
        {
            string file = Environment.GetEnvironmentVariable("WMI_REPOSITORY");
            if (string.IsNullOrEmpty(file))
            {
                file = Path.Combine(Path.GetDirectoryName(typeof(Repository).Assembly.Location), "repository.xml");
            }
            return XDocument.Load(file).Root.Elements()
                .Where(e => string.Equals(e.Name.LocalName, className, StringComparison.OrdinalIgnoreCase))
                .Select(e => new ManagementObject(e.Name.LocalName, new PropertyDataCollection(
                    e.Elements().Select(p => new PropertyData(p.Name.LocalName, Value(p))))))
                .ToList();
        }

        internal static bool Matches(ManagementObject o, string property, string value)
        {
            PropertyData p = o.Properties.Find(property);
            return p != null && p.Value != null && string.Equals(p.Value.ToString(), value, StringComparison.OrdinalIgnoreCase);
        }

        private static object Value(XElement property)
        {
            Type type = Type.GetType("System." + ((string)property.Attribute("type") ?? "String"), true);
            if (type.IsArray)
            {
                List<XElement> items = property.Elements("v").ToList();
                if (items.Count == 0)
                {
                    return null;
                }
                Array array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(Convert.ChangeType(items[i].Value, type.GetElementType()), i);
                }
                return array;
            }
            return property.Value.Length == 0 ? null : Convert.ChangeType(property.Value, type);
        }
    }
}
