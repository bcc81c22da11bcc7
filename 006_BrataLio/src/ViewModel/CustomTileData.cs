/*
 * Declares a tile data type that inherits CustomFlipTileData and adds no members of its own.
 */
using Microsoft.Phone.Shell;

namespace BrataLio.ViewModel
{
    public class CustomTileData : CustomFlipTileData
    {
        
        public CustomTileData()
        {
        }
    }
}
