using System.Linq;

namespace BrataLio.ViewModel
{
    /// IResults provides a generic interface for any Result object that provides a collection of Result objects, each result would infact
    /// load from a temporary buffer and deserialized into a distinct object
    /// Consider a result object as a profile (or) page displaying content obtained online from a service or locally. 
    public interface IResults
    {
        /// <summary>
        /// Count bounds the startIndex and count passed to LoadIsoImages.
        /// </summary>
        int Count { get; }
        string GroupName { get; set; }

        /// <summary>
        /// Loads images for only the given range, so a long list keeps just the visible items in
        /// memory.
        /// </summary>
        void LoadIsoImages(int startIndex, int count);

        void UnLoadImages();
    }
}
