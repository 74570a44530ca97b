// DayCareRecordingPelviTor/Forms/IRefreshableScreen.cs

namespace DayCareRecordingPelviTor.Forms
{
    /// <summary>
    /// Contract for screens that need to refresh their data.
    /// </summary>
    public interface IRefreshableScreen
    {
        /// <summary>
        /// Implementers reload their current information and redisplay it when called.
        /// </summary>
        void RefreshData();
    }
}
