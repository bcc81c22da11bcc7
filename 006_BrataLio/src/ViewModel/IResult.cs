using System;
using System.Linq;

namespace BrataLio.ViewModel
{
    /// A result consumes a byte buffer (supplied by service) and converts or serializes it into local class object
    /// this could be a xml serialized, this could also be a simple string...we dont know for sure
    /// this is an abstract class and holds generic definations for a Result object. 
    public interface IResult
    {
        /// <summary>
        /// Raised once SetResult has parsed a result, so bound consumers can refresh.
        /// </summary>
        event EventHandler ResultLoaded;
        string Id { get; set; }
        string DisplayName { get; set; }
        /// <summary>
        /// Shows whether SetResult has already filled this result.
        /// </summary>
        bool IsLoaded { get; set; }

        /// <summary>
        /// Method to set results from any binary buffer
        /// </summary>
        /// <param name="result"></param>
        /// 
        void SetResult(string result);

        // ClassID defines a notation to identify a Result class, this is easier to typecheck than reflecting the class
        //as a result we strongly recommend these to be noted properly. This is meant to avoid class access violations and
        //some kind of security too (not much) but in case someone maliciously decides to serialize a differnt class

        //ResultBase provides a default Result object and with class identification
        string ClassID { get; }

    }
}
