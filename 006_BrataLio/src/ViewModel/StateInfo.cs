using System;
using System.Collections.Generic;
using System.Linq;

namespace BrataLio.ViewModel
{
    /// <summary>
    /// <para>Primary container to hold locally serializable data, this holds a dictionary of state variables as key value pairs,
    /// uses <see cref="System.Collections.Generic.Dictionary{TKey,TValue}"/> as a concrete implementation for this dictionary container</para>
    /// <para>This also provides a Image so if there needs preview image while tombstoned this provides a lazy loading mechanism</para>
    /// <para>This is an alternative to JSON Serializer, if we know already there are finite number of properties to store in the data
    /// base its faster to index them as dictionary rather than reflecting to objects</para>
    /// </summary>
    public class StateInfo : ResultItem
    {

        
        IsolatedImage isolatedImage;

        private Dictionary<string, string> stateCollection;
        public StateInfo()
        {
            this.stateCollection = new Dictionary<string, string>();
        }

        /// <summary>
        /// Parses text like "Id~42|Title~News" into two entries. Pieces without a '~' are skipped,
        /// text after a second '~' is dropped, and a repeated key keeps its last value. Keys and
        /// values must not contain '|' or '~', since neither is escaped.
        /// </summary>
        public StateInfo(string stateString)
        {
            this.stateCollection = new Dictionary<string, string>();
            var keyList = stateString.Split('|');
            foreach (var item in keyList)
            {
                var keyValue = item.Split('~');
                if (keyValue.Length < 2)
                    continue;
                this[keyValue[0]] = keyValue[1];
            }
        }

        /// <summary>
        /// Null when the state has no "Id" entry.
        /// </summary>
        public string Id
        {
            get
            {
                return this["Id"];
            }
        }

        public string Title
        {
            get
            {
                return this["Title"];
            }
        }
        /// <summary>
        /// A missing key reads as null rather than throwing; setting a key adds it or overwrites
        /// it.
        /// </summary>
        public string this[string key]
        {
            get
            {
                if (this.stateCollection.ContainsKey(key))
                    return this.stateCollection[key];

                return null;
            }
            set
            {

                if (this.stateCollection.ContainsKey(key))
                    this.stateCollection[key] = value;
                else
                    this.stateCollection.Add(key, value);
            }
        }

        //Number of state entries, this depends on the serialized state and a good practice to keep this count a minimum
        //This also means less state data to be written onto the disk will make save operation faster
        public int Length
        {
            get { return this.stateCollection.Count; }
        }

        /// <summary>
        /// The image object is created once with the placeholder, but each read calls LoadUrl again
        /// with the current "Image" value.
        /// </summary>
        public IsolatedImage Image
        {
            get
            {
                if (isolatedImage == null)
                {
                    isolatedImage = new IsolatedImage(null, 
                        MainVMBase.InstanceBase.GetPlaceHolder(this),
                        ImageSize.Thumbnail, lazyLoad: false);
                }
                isolatedImage.LoadUrl(this["Image"],
                    ImageSize.Thumbnail,
                    addDomain: false, lazyLoad: false);
                return isolatedImage;
            }
        }
        public override void LoadIsoImages()
        {
            if (this.Image != null)
                this.Image.LoadIsoImages();
        }
        /// <summary>
        /// Inverse of the string constructor: entries become "key~value" joined by '|'. An empty
        /// state returns an empty string, because Aggregate throws on an empty sequence.
        /// </summary>
        public override string ToString()
        {
            if (this.stateCollection.Count == 0)
                return string.Empty;
            var stateString = this.stateCollection.Select(i => i.Key + "~" + i.Value).Aggregate((i, j) => i + "|" + j);
            return stateString;
        }
    }
}
