using Microsoft.Phone.Shell;

namespace BrataLio.ViewModel
{
    /// <summary>
    /// Flip tile data with the web addresses of its images; pinning downloads each one and sets
    /// the image property of the same name.
    /// </summary>
    public class CustomFlipTileData : FlipTileData
    {
        public string SmallBackgroundImageUrl { get; set; }
        public string BackgroundImageUrl { get; set; }
        public string BackBackgroundImageUrl { get; set; }
        public string WideBackgroundImageUrl { get; set; }
        public string WideBackBackgroundImageUrl { get; set; }
    }
}
