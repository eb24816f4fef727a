namespace GarbeLioCommon.Infrastructure.Wpf
{
    /// <summary>
    /// A screen that reloads its configuration when the whole window is refreshed.
    /// </summary>
    public interface IRefreshableScreen
    {
        /// <summary>
        /// Reloads on the calling thread and returns when done.
        /// </summary>
        void RefreshConfigurationSync();
    }
}
