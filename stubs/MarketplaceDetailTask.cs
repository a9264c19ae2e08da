// Stand-in for Microsoft.Phone.Tasks.MarketplaceDetailTask (Windows Phone 7 store page). The store
// is not rebuilt: Show() only records the request, nothing is bought.
namespace Microsoft.Phone.Tasks
{
    public enum MarketplaceContentType
    {
        Applications,
    };

    public class MarketplaceDetailTask
    {
        /// <summary>
        /// How many times the game opened the store page.
        /// </summary>
        public static int ShowCount { get; private set; }

        public MarketplaceContentType ContentType { get; set; }

        public void Show()
        {
            ShowCount++;
        }
    }
}
