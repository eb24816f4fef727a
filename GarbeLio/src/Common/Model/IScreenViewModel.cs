using System.ComponentModel;

namespace GarbeLioCommon.Infrastructure.Model
{
    /// <summary>
    /// A screen's view model as its frame and the processing commands see it.
    /// </summary>
    public interface IScreenViewModel : INotifyPropertyChanged
    {
        bool IsOperationInProgress { get; set; }

        bool IsScreenWarningStatus { get; set; }

        string DisplayDescription { get; }
    }
}
