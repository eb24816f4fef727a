/*
 * Holds the ERP connection screen's input and status values as properties that raise
 * PropertyChanged on every set, and wires its four commands in the constructor. All commands share
 * one CommandBasicArgs whose callback writes progress text into ScreenActionText, so any command's
 * messages land on this screen. The refresh command is also kept unwrapped, letting
 * RefreshConfigurationSync run it directly while RefreshErpCommand runs the same instance through
 * BackroundProcessingCommand. The two required-data properties are computed on each read from the
 * current field values.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using GarbeLio.Commands;
using GarbeLioCommon.Infrastructure.Commands;
using GarbeLioCommon.Infrastructure.Model;
using GarbeLioCommon.Infrastructure.Wpf;
using telverio.Infrastructure.Commands;

namespace telverio.Infrastructure.Wpf
{
    /// <summary>
    /// The ERP connection screen: the ERP's SQL Server login, its user and install folder, and the
    /// commands that test, save and load them. The commands report their progress as the screen's
    /// action text and run in the background, except RefreshConfigurationSync.
    /// </summary>
    public class telverioConnectionViewModel : IScreenViewModel, IStatusViewModel, IRefreshableScreen
    {
        private readonly ICommand _refreshErpDataCommand;
        private string _erpSqlServer;
        private bool _isErpSqlWindowsAuth;
        private string _erpSqlUserName;
        private string _erpSqlUserPassword;
        private string _erpCompanyName;
        private string _erpUserName;
        private string _erpUserPassword;
        private string _installPath;
        private string _screenStatusText;
        private string _screenActionText;
        private bool _isScreenWarningStatus;
        private bool _isScreenActionWarningStatus;
        private bool _isOperationInProgress;
        private int _progressValue;

        public telverioConnectionViewModel()
        {
            // The callback goes through the ScreenActionText setter, so PropertyChanged fires on
            // whichever thread the command reports from; Set does no marshalling to the UI thread.
            var basicArgs = new CommandBasicArgs<telverioConnectionViewModel>(this, text => ScreenActionText = text);
            _refreshErpDataCommand = new RefreshErpDataCommand(basicArgs);
            SaveErpCommand = new BackroundProcessingCommand(this, "", new PersistErpConnectionCommand(basicArgs));
            TestErpConnectionCommand = new BackroundProcessingCommand(this, "", new TestErpBackendConnectionCommand(basicArgs));
            TestErpInstallPathCommand = new BackroundProcessingCommand(this, "", new TestInstallPathCommand(basicArgs));
            RefreshErpCommand = new BackroundProcessingCommand(this, "", _refreshErpDataCommand);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand SaveErpCommand { get; }

        public ICommand TestErpConnectionCommand { get; }

        public ICommand TestErpInstallPathCommand { get; }

        public ICommand RefreshErpCommand { get; }

        public string ErpSqlServer
        {
            get { return _erpSqlServer; }
            set { Set(ref _erpSqlServer, value); }
        }

        public bool IsErpSqlWindowsAuth
        {
            get { return _isErpSqlWindowsAuth; }
            set { Set(ref _isErpSqlWindowsAuth, value); }
        }

        public string ErpSqlUserName
        {
            get { return _erpSqlUserName; }
            set { Set(ref _erpSqlUserName, value); }
        }

        public string ErpSqlUserPassword
        {
            get { return _erpSqlUserPassword; }
            set { Set(ref _erpSqlUserPassword, value); }
        }

        public string ErpCompanyName
        {
            get { return _erpCompanyName; }
            set { Set(ref _erpCompanyName, value); }
        }

        public string ErpUserName
        {
            get { return _erpUserName; }
            set { Set(ref _erpUserName, value); }
        }

        public string ErpUserPassword
        {
            get { return _erpUserPassword; }
            set { Set(ref _erpUserPassword, value); }
        }

        public string InstallPath
        {
            get { return _installPath; }
            set { Set(ref _installPath, value); }
        }

        /// <summary>
        /// The connection test needs the server, and a user name unless Windows login is used.
        /// </summary>
        public bool BackendAllRequiredDataEntered
        {
            // Whitespace counts as missing. Example: server "srv" with user "  " gives false, but
            // turning on Windows login makes it true, since the user name is then not checked. No
            // PropertyChanged is raised under this name, so bindings must re-read it after the
            // inputs change.
            get { return !string.IsNullOrWhiteSpace(ErpSqlServer) && (IsErpSqlWindowsAuth || !string.IsNullOrWhiteSpace(ErpSqlUserName)); }
        }

        /// <summary>
        /// The save needs the connection data, the ERP user name and the install folder.
        /// </summary>
        public bool ServiceAllRequiredDataEntered
        {
            // Example: with the backend rule met, an InstallPath of " " or a null ErpUserName
            // still gives false; neither password is checked.
            get { return BackendAllRequiredDataEntered && !string.IsNullOrWhiteSpace(ErpUserName) && !string.IsNullOrWhiteSpace(InstallPath); }
        }

        public string ScreenStatusText
        {
            get { return _screenStatusText; }
            set { Set(ref _screenStatusText, value); }
        }

        public string ScreenActionText
        {
            get { return _screenActionText; }
            set { Set(ref _screenActionText, value); }
        }

        public bool IsScreenWarningStatus
        {
            get { return _isScreenWarningStatus; }
            set { Set(ref _isScreenWarningStatus, value); }
        }

        public bool IsScreenActionWarningStatus
        {
            get { return _isScreenActionWarningStatus; }
            set { Set(ref _isScreenActionWarningStatus, value); }
        }

        public bool IsOperationInProgress
        {
            get { return _isOperationInProgress; }
            set { Set(ref _isOperationInProgress, value); }
        }

        public int ProgressValue
        {
            get { return _progressValue; }
            set { Set(ref _progressValue, value); }
        }

        /// <summary>
        /// Unlike the other properties, this one raises no PropertyChanged when set.
        /// </summary>
        public string DisplayDescription { get; set; }

        /// <summary>
        /// Loads the saved settings and tests them on the calling thread.
        /// </summary>
        public void RefreshConfigurationSync()
        {
            // Runs without the background wrapper, so the caller blocks until the refresh ends and
            // any exception thrown by the command reaches the caller instead of becoming warning
            // text.
            _refreshErpDataCommand.Execute(null);
        }

        /// <summary>
        /// Assigns and raises PropertyChanged every time, even when the value is unchanged;
        /// CallerMemberName fills in the calling property's name, so it must be called from that
        /// property's setter.
        /// </summary>
        private void Set<TValue>(ref TValue field, TValue value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            // With no subscriber the null-conditional call skips raising, so properties can be set
            // before any view binds.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
