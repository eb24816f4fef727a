namespace GarbeLioCommon.Infrastructure.Model
{
    /// <summary>
    /// A screen's progress, status and action line.
    /// </summary>
    public interface IStatusViewModel
    {
        int ProgressValue { get; set; }

        string ScreenStatusText { get; set; }

        string ScreenActionText { get; set; }

        bool IsScreenActionWarningStatus { get; set; }
    }
}
