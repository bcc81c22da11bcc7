/*
 * Declares the small enumerations the view model code shares, each member given an explicit
 * integer value counting up from zero.
 */
namespace BrataLio.ViewModel
{
    public enum AppLaunchMode
    {
        FAS = 0,
        Tombstone = 1,
        Default = 2,
    }

    public enum ContentType
    {
        XML = 0,
        FormData = 1,
        JSON = 2,
        ApplicationXML = 3,
        ApplicationSOAPXML = 4,
        PSV = 5,
    }

    /// <summary>
    /// StateInfo asks for its preview image at Thumbnail size.
    /// </summary>
    public enum ImageSize
    {
        Original = 0,
        PhoneSize = 1,
        Medium = 2,
        Small = 3,
        Thumbnail = 4,
    }

    public enum RequestMethod
    {
        GET = 0,
        POST = 1,
        PUT = 2,
        DELETE = 3,
        PATCH = 4,
    }

    public enum SessionType
    {
        None = 0,
        Home = 1,
        DeepLink = 2,
    }
}
