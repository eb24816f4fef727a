/*
 * ItemFrame places a content control inside a frame. The frame's DataContext is an ItemViewModel
 * built over that control's DataContext. ItemViewModel reads and writes progress, operation and
 * warning state through the wrapped screen view model. It relays that view model's change events,
 * so the frame's bindings follow the screen inside it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace GarbeLio.Wpf.Screens
{
    using GarbeLioCommon.Infrastructure.Model;

    // Interaction logic for ItemFrame.xaml
    public partial class ItemFrame : UserControl
    {
        public ItemFrame()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The control's DataContext must implement IScreenViewModel. Another type makes the cast
        /// throw, and null makes ItemViewModel throw ArgumentNullException.
        /// </summary>
        public ItemFrame(ContentControl contentControl) : this()
        {
            EmbeddedContent = contentControl;
            DataContext = new ItemViewModel((IScreenViewModel)contentControl.DataContext);
        }

        public object EmbeddedContent
        {
            get
            {
                return contentPanel.Content;
            }
            set
            {
                contentPanel.Content = value;
            }
        }
    }

    public class ItemViewModel : INotifyPropertyChanged
    {
        private IScreenViewModel _screenViewModel;
        private string _ScreenActionText;

        public ItemViewModel(IScreenViewModel screenViewModel)
        {
            _screenViewModel = screenViewModel ?? throw new ArgumentNullException(nameof(screenViewModel));
            // Subscribing here lets changes raised by the screen view model reach the frame's
            // bindings through ItemViewModel_PropertyChanged.
            _screenViewModel.PropertyChanged += ItemViewModel_PropertyChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Forwards a change only when this class has a public property of the same name, found by
        /// reflection, together with the properties derived from it. Other names are dropped, and
        /// nothing is done while no one is subscribed.
        /// </summary>
        private void ItemViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (PropertyChanged == null) return;
            var targetProperty = GetType().GetProperty(e.PropertyName);
            if (targetProperty != default)
            {
                NotifyPropertyChanged(e.PropertyName);
                if (e.PropertyName == nameof(IsOperationInProgress))
                    NotifyPropertyChanged(nameof(IsNoOperationInProgres));
                if (e.PropertyName == nameof(IsScreenWarningStatus))
                {
                    NotifyPropertyChanged(nameof(ScreenWarningVisibility));
                    NotifyPropertyChanged(nameof(ScreenOkVisibility));
                }
            }
        }

        /// <summary>
        /// Requires the screen view model to implement IStatusViewModel as well. Otherwise this
        /// cast throws.
        /// </summary>
        public int ProgressValue
        {
            get { return ((IStatusViewModel)_screenViewModel).ProgressValue; }
            set
            {
                ((IStatusViewModel)_screenViewModel).ProgressValue = value;
                NotifyPropertyChanged("ProgressValue");
            }
        }

        public bool IsOperationInProgress
        {
            get { return _screenViewModel.IsOperationInProgress; }
            set
            {
                _screenViewModel.IsOperationInProgress = value;
                NotifyPropertyChanged("IsOperationInProgress");
                NotifyPropertyChanged("IsNoOperationInProgres");
            }
        }

        public bool IsNoOperationInProgres
        {
            get
            {
                return !IsOperationInProgress;
            }
        }

        public string ScreenStatusText
        {
            get { return ((IStatusViewModel)_screenViewModel).ScreenStatusText; }
            set
            {
                ((IStatusViewModel)_screenViewModel).ScreenStatusText = value;
                NotifyPropertyChanged(nameof(ScreenStatusText));
            }
        }

        /// <summary>
        /// Kept in this class's own field. A forwarded ScreenActionText change raises this name,
        /// but the getter still returns the local value, not the screen's.
        /// </summary>
        public string ScreenActionText
        {
            get { return _ScreenActionText; }
            set
            {
                _ScreenActionText = value;
                NotifyPropertyChanged(nameof(ScreenActionText));
            }
        }

        public bool IsScreenWarningStatus
        {
            get { return _screenViewModel.IsScreenWarningStatus; }
            set
            {
                _screenViewModel.IsScreenWarningStatus = value;
                NotifyPropertyChanged(nameof(IsScreenWarningStatus));
                NotifyPropertyChanged(nameof(ScreenWarningVisibility));
                NotifyPropertyChanged(nameof(ScreenOkVisibility));
            }
        }

        public Visibility ScreenWarningVisibility => IsScreenWarningStatus ? Visibility.Visible : Visibility.Collapsed;

        public Visibility ScreenOkVisibility => IsScreenWarningStatus ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Read-only pass-through to the wrapped view model.
        /// </summary>
        public string DisplayDescription { get => _screenViewModel.DisplayDescription; }

        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
