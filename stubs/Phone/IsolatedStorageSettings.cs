// Stand-in for the phone's application settings (System.IO.IsolatedStorage.IsolatedStorageSettings),
// kept in the app's isolated store. Save writes the file __ApplicationSettings as the phone does:
// a first line naming the types of the values, then the DataContractSerializer XML of a
// Dictionary<string, object>. Load takes the XML from the first '<' and skips names that are no types.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace System.IO.IsolatedStorage
{
    /// <summary>
    /// This class has no Add, Count, Keys or Values, which the phone's class has; entries are set
    /// only through the indexer.
    /// </summary>
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings";
        private static IsolatedStorageSettings applicationSettings;
        private readonly Dictionary<string, object> settings;

        private IsolatedStorageSettings(Dictionary<string, object> settings)
        {
            this.settings = settings;
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                if (applicationSettings == null)
                    applicationSettings = new IsolatedStorageSettings(Load());
                return applicationSettings;
            }
        }

        public object this[string key]
        {
            get { return this.settings[key]; }
            set { this.settings[key] = value; }
        }

        public bool Contains(string key)
        {
            return this.settings.ContainsKey(key);
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            object stored;
            if (this.settings.TryGetValue(key, out stored) && stored is T)
            {
                value = (T)stored;
                return true;
            }
            value = default(T);
            return false;
        }

        public bool Remove(string key)
        {
            return this.settings.Remove(key);
        }

        public void Clear()
        {
            this.settings.Clear();
        }

        /// <summary>
        /// This writes only when it is called; the phone also saves ApplicationSettings by itself
        /// when the app closes.
        /// </summary>
        public void Save()
        {
            var knownTypes = this.settings.Values.Where(value => value != null).Select(value => value.GetType()).Distinct().ToList();
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var stream = new IsolatedStorageFileStream(FileName, FileMode.Create, FileAccess.Write, store))
            {
                var header = Encoding.UTF8.GetBytes(string.Join("\0", knownTypes.Select(type => type.AssemblyQualifiedName)) + "\r\n");
                stream.Write(header, 0, header.Length);
                new DataContractSerializer(typeof(Dictionary<string, object>), knownTypes).WriteObject(stream, this.settings);
            }
        }

        private static Dictionary<string, object> Load()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName))
                    return new Dictionary<string, object>();
                string content;
                using (var reader = new StreamReader(new IsolatedStorageFileStream(FileName, FileMode.Open, FileAccess.Read, store)))
                    content = reader.ReadToEnd();
                int xmlStart = content.IndexOf('<');
                var knownTypes = content.Substring(0, xmlStart).Split(new[] { '\0', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(name => Type.GetType(name, false)).Where(type => type != null);
                using (var xml = new MemoryStream(Encoding.UTF8.GetBytes(content.Substring(xmlStart))))
                    return (Dictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>), knownTypes).ReadObject(xml);
            }
        }
    }
}
