// Stand-in for the maker's updater, with only the members MainBLL.GetUpdateInfoAsync calls.
// The update server is the maker's and is not reachable from here, so no version is ever published:
// GetLatestVersion answers "not available" and MainBLL shows "UpdateNoPublishedVersion".
namespace FMOS_UPDATE
{
    /// <summary>
    /// The newest published version as the update server reports it.
    /// </summary>
    public class PublishedVersion
    {
        /// <summary>
        /// False when no version is published.
        /// </summary>
        public bool Available { get; set; }

        public string Version { get; set; } = "";

        public string Description { get; set; } = "";
    }

    public class UpdateBLL
    {
        /// <summary>
        /// Asks the update server for its newest version; with no server, none is published.
        /// </summary>
        public PublishedVersion GetLatestVersion()
        {
            return new PublishedVersion { Available = false };
        }
    }
}
