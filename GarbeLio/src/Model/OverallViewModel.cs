/*
 * Backs a settings window that decides whether the integration runs as a standalone application or
 * as a Windows service, and which account the service logs on as. The constructor routes status
 * changes from the sub view models into this one. It then builds every command around one shared
 * CommandBasicArgs, whose progress callback is UpdateProgress. The save command wraps a
 * service-status refresh and the save steps. Those steps stop any existing service, then either
 * remove it and start the application, or create, configure and start the service under the chosen
 * account. The check-box properties start from StandaloneAppConfig and are written back to it
 * after a save that completes without an exception.
 */
namespace GarbeLio.Model
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Security.Principal;
    using System.ServiceProcess;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using GarbeLio.Commands;
    using GarbeLio.Commands.CompoundCommands;
    using GarbeLio.Commands.SimpleCommands;
    using GarbeLio.Helpers;
    using GarbeLio.StartupHelpers;
    using GarbeLio.WinApi.LocalPolicy;
    using GarbeLio.WinApi;
    using GarbeLio.Wpf;
    using GarbeLioCommon.Infrastructure.Commands;
    using GarbeLioCommon.Infrastructure.Model;
    using GarbeLioCommon.Infrastructure.Wpf;
    using Resources;
    using static System.Environment;
    using static System.String;

    public class OverallViewModel : INotifyPropertyChanged, IScreenViewModel, IStatusViewModel
    {
        /// <summary>
        /// Switched on or off by the save commands, always keyed by DisplayProductName, so the
        /// autostart entry follows the chosen run mode.
        /// </summary>
        public StartupSetup startupSetup = new StartupSetup();

        private string _endPointId;
        private string _endPointCertificate;
        private string _endPointUserName;
        private string _screenStatusText;
        private string _ActionTextStatus;
        private bool _IsScreenActionWarningStatus;
        private bool _isActionWarningStatus;
        private string _endpointSiteConfig;
        private string _endpointScopedCustomerId;
        /// <summary>
        /// Both lists are created once and exposed only through getters, so bindings always hold
        /// the same instance and only the contents change.
        /// </summary>
        private readonly ObservableCollection<string> _erpCompanyNames = new ThreadSafeObservableCollection<string>();
        private readonly ObservableCollection<string> _erpOperators = new ThreadSafeObservableCollection<string>();
        private string _ServiceStatusText;

        private ICommand _closeCommand;
        private ICommand _refreshDataCommand;
        private ICommand _refreshSiteConfigCommand;
        private ICommand _refreshScopedCustomerIdCommand;
        private ICommand _saveServiceCommand;
        private ICommand _saveStartupModeCommand;
        private bool _IsOperationInProgress = false;
        private int _ProgressValue = 0;

        /// <summary>
        /// Both texts show the refresh message until something assigns the service status and
        /// startup user.
        /// </summary>
        private string _CurrentServiceStatusUI = Strings.ConnectionDataRefresh;
        private string _ServiceStartupUserUI = Strings.ConnectionDataRefresh;
        private bool _IsServiceConfigured = false;
        private bool _IsDefaultServiceUser = true;
        /// <summary>
        /// Each of these three initializers calls StandaloneAppConfig.ReadConfig() on its own.
        /// Run-at-startup starts enabled only when application mode is the saved default.
        /// </summary>
        private bool _IsStartAsAppChecked = StandaloneAppConfig.ReadConfig().AppAsDefault;
        private bool _IsRunAtStartupChecked = StandaloneAppConfig.ReadConfig().RunAtStartup;
        private bool _IsRunAtStartupEnabled = StandaloneAppConfig.ReadConfig().AppAsDefault;
        /// <summary>
        /// Holds the reminder that the user has unsaved changes. The check-box setters set it, and
        /// a completed save clears it.
        /// </summary>
        public string _SaveRemainder = "";

        private bool _IsUserEnabled = false;
        private bool _ServiceExists = false;
        private string _ServiceUserName = UserDomainName + "\\" + UserName;
        private string _ServiceUserPassword;
        private bool _IsScreenWarningStatus;
        private string _ScreenActionText;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Nazwy systemów integrowanych z magik
        /// </summary>
        public IEnumerable<string> DomainSystemNames { get; set; } = new[] { "NoERP" };

        /// <summary>
        /// Pełna nazwa produktu, wyświetlana użytkownikowi
        /// </summary>
        public string DisplayProductName { get; set; } = "SellIntegro";
        public string DisplayProductNameFull
        {
            get
            {
                return Format("{0} - v{1}", DisplayProductName, Assembly.GetEntryAssembly().GetName().Version);
            }
        }
        public string DisplayDescription { get; set; }

        /// <summary>
        /// Starts as a loading message with the warning flag set, until something reports the
        /// endpoint state.
        /// </summary>
        private string _endPointTextStatus = $"{Strings.LoadingStatus} ...";
        private bool _isEndPointWarningStatus = true;

        public string EndPointTextStatus
        {
            get { return _endPointTextStatus; }
            set
            {
                _endPointTextStatus = value;
                NotifyPropertyChanged("EndPointTextStatus");
            }
        }

        /// <summary>
        /// Also raises change for the two Visibility properties derived from this flag, so bound
        /// elements swap between the warning and OK look.
        /// </summary>
        public bool IsEndPointWarningStatus
        {
            get { return _isEndPointWarningStatus; }
            set
            {
                _isEndPointWarningStatus = value;
                NotifyPropertyChanged("EndPointId");
                NotifyPropertyChanged("EndPointWarningVisibility");
                NotifyPropertyChanged("EndPointOkVisibility");
            }
        }

        /// <summary>
        /// Exactly one of this property and EndPointOkVisibility is Visible at any time.
        /// </summary>
        public Visibility EndPointWarningVisibility => IsEndPointWarningStatus ? Visibility.Visible : Visibility.Collapsed;

        public Visibility EndPointOkVisibility => IsEndPointWarningStatus ? Visibility.Collapsed : Visibility.Visible;

        public string EndPointId
        {
            get { return _endPointId; }
            set
            {
                _endPointId = value;
                NotifyPropertyChanged("EndPointId");
            }
        }

        public string EndPointCertificate
        {
            get { return _endPointCertificate; }
            set
            {
                _endPointCertificate = value;
                NotifyPropertyChanged("EndPointCertificate");
            }
        }

        public string EndPointUserName
        {
            get { return _endPointUserName; }
            set
            {
                _endPointUserName = value;
                NotifyPropertyChanged("EndPointUserName");
            }
        }

        public string ScreenStatusText
        {
            get { return _screenStatusText; }
            set
            {
                _screenStatusText = value;
                NotifyPropertyChanged("ScreenStatusText");
            }
        }

        public string ActionTextStatus
        {
            get { return _ActionTextStatus; }
            set
            {
                _ActionTextStatus = value;
                NotifyPropertyChanged("ActionTextStatus");
            }
        }

        public bool IsScreenActionWarningStatus
        {
            get { return _IsScreenActionWarningStatus; }
            set
            {
                _IsScreenActionWarningStatus = value;
                NotifyPropertyChanged("IsScreenActionWarningStatus");
            }
        }

        /// <summary>
        /// Set by the forwarding handler in the constructor and cleared at the start of a save. It
        /// also raises the two Visibility properties derived from it.
        /// </summary>
        public bool IsActionWarningStatus
        {
            get { return _isActionWarningStatus; }
            set
            {
                _isActionWarningStatus = value;
                NotifyPropertyChanged("EndPointId");
                NotifyPropertyChanged("ActionWarningVisibility");
                NotifyPropertyChanged("ActionOkVisibility");
            }
        }

        public string EndpointSiteConfig
        {
            get
            {
                return _endpointSiteConfig;
            }

            set
            {
                _endpointSiteConfig = value;
                NotifyPropertyChanged(nameof(EndpointSiteConfig));
            }
        }

        public string EndpointScopedCustomerId
        {
            get
            {
                return _endpointScopedCustomerId;
            }

            set
            {
                _endpointScopedCustomerId = value;
                NotifyPropertyChanged(nameof(EndpointScopedCustomerId));
            }
        }

        public ObservableCollection<string> ErpCompanyNames
        {
            get
            {
                return _erpCompanyNames;
            }
        }

        public ObservableCollection<string> ErpOperators
        {
            get
            {
                return _erpOperators;
            }
        }

        public Visibility ActionWarningVisibility => IsActionWarningStatus ? Visibility.Visible : Visibility.Collapsed;

        public Visibility ActionOkVisibility => IsActionWarningStatus ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Every element of subViewModels must implement IScreenViewModel and IStatusViewModel.
        /// Otherwise `as` yields null and the subscription throws, or the cast inside the handler
        /// throws.
        /// </summary>
        public OverallViewModel(IEnumerable<object> subViewModels)
        {
            IntegrationServiceAccountTabNameUI = "2. Użytkownik integracji";
            _ServiceUserName = UserDomainName + "\\" + UserName;

            // Union appends this view model and drops duplicates by default equality, so each view
            // model gets one handler. Because this instance is included, its own ScreenActionText,
            // set by UpdateProgress, also flows into ActionTextStatus.
            foreach (var subViewModel in subViewModels.Union(new OverallViewModel[] { this }))
            {
                var screenViewModel = subViewModel as IScreenViewModel;
                // The handler reacts to two names only. It copies the sender's action text into
                // ActionTextStatus and its warning flag into IsActionWarningStatus, so the last
                // screen to report wins.
                screenViewModel.PropertyChanged += (s, a) =>
                {
                    if (a.PropertyName == nameof(ScreenActionText))
                    {
                        ActionTextStatus = ((IStatusViewModel)screenViewModel).ScreenActionText;
                    }

                    if (a.PropertyName == nameof(IsScreenActionWarningStatus))
                    {
                        IsActionWarningStatus = ((IStatusViewModel)screenViewModel).IsScreenActionWarningStatus;
                    }
                };
            }

            // Shared by all commands built here. Each progress message they report goes to
            // UpdateProgress, which sets ScreenActionText and advances ProgressValue.
            var commonArgs = new CommandBasicArgs<OverallViewModel>(this, t => UpdateProgress(t));

            RunApplicationCommand = new RunApplicationCommand(commonArgs);
            StopApplicationCommand = new StopApplicationCommand(commonArgs);
            RunServiceCommand = new RunServiceCommand(commonArgs);
            RefreshServiceStatusCommand = new RefreshServiceStatusCommand(commonArgs);

            // Any parameter that is not a sequence of IRefreshableScreen is ignored. Each screen
            // is refreshed synchronously, and a failing screen is traced while the loop goes on
            // with the rest.
            var refreshScreensCommand = new RelayCommand(dynamicComponents =>
            {
                if (dynamicComponents is IEnumerable<IRefreshableScreen> screens)
                {
                    foreach (var screen in screens)
                    {
                        try
                        {
                            screen.RefreshConfigurationSync();
                        }
                        catch (Exception ex)
                        {
                            Trace.TraceError(ex.ToString());
                        }
                    }
                }
            });

            // Each of the three refresh commands receives refreshScreensCommand along with
            // commonArgs. Data refresh goes through BackroundProcessingCommand, and the other two
            // go through NoLockProcessingCommand.
            _refreshDataCommand = new BackroundProcessingCommand(this, "", new RefreshDataProcessCommand(commonArgs, refreshScreensCommand));
            _refreshSiteConfigCommand = new NoLockProcessingCommand(this, "", new RefreshSiteConfigProcessCommand(commonArgs, refreshScreensCommand));
            _refreshScopedCustomerIdCommand = new NoLockProcessingCommand(this, "", new RefreshScopedCustomerIdProcessCommand(commonArgs, refreshScreensCommand));

            _closeCommand = new RelayCommand(_ => { Application.Current.Shutdown(); });

            // Any exception thrown here ends the save early. UpdateStandaloneConfig and the
            // reminder reset then do not run, so the stored mode stays as it was.
            var saveAppCommand = new RelayCommand(_ =>
            {
                commonArgs.ViewModel.IsActionWarningStatus = false;
                // Computed up front but required only by the service branch. Application mode can
                // be saved without administrator rights, unless removing the service fails.
                var isCurrentUserAdmin = new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
                var servicesWrapper = new WindowsServices(new WindowsServiceNameBuilder(commonArgs.ViewModel.DisplayProductName, Assembly.GetEntryAssembly().Location, commonArgs.ViewModel.DomainSystemNames.ToArray()));

                commonArgs.UpdateProgres(Strings.StoppingIntegratorService);
                // A failed stop is only reported as progress text, and the save continues into
                // either branch.
                try
                {
                    if (servicesWrapper.DoesServiceExist())
                        servicesWrapper.StopService();
                }
                catch (Exception ex)
                {
                    commonArgs.UpdateProgres(ex.Message);
                }

                // Application mode: the service is removed. Any failure there is reported as
                // insufficient privileges. Then the application is started, and its autostart
                // entry follows the run-at-startup check box.
                if (IsStartAsAppChecked)
                {
                    try
                    {
                        if (servicesWrapper.DoesServiceExist())
                            servicesWrapper.DestroyService();
                    }
                    catch (Exception)
                    {
                        throw new ApplicationException(Strings.InsufficientPrivilegesToSave);
                    }

                    RunApplicationCommand.Execute(null);

                    if (IsRunAtStartupChecked)
                        startupSetup.TurnOn(DisplayProductName);
                    else
                        startupSetup.TurnOff(DisplayProductName);
                }
                else
                {
                    // Service mode needs administrator rights. The check comes before any service
                    // or account change, so a non-admin save leaves the system untouched.
                    if (!isCurrentUserAdmin)
                    {
                        throw new ApplicationException(Strings.InsufficientPrivilegesToSave);
                    }

                    var impService = new ImpersonationService();

                    string domain = "";
                    string user = "";

                    // The path is built from the process's current directory at save time. The
                    // executable is quoted, as the folder may hold spaces, and /RunAsService follows it.
                    string endPointPath = "\"" + Path.Combine(CurrentDirectory, "ZalraVo.exe") + "\" /RunAsService";

                    // Split on backslash: "CORP\svc" gives domain CORP and user svc. A plain "svc"
                    // gives this machine's name as the domain. "A\B\C" uses A and B and drops the
                    // rest.
                    string fullUserName = ServiceUserName.Trim();

                    string[] tokens = fullUserName.Split('\\');

                    string password = ServiceUserPassword;

                    if (tokens.Count() > 1)
                    {
                        domain = tokens[0];
                        user = tokens[1];
                    }
                    else
                    {
                        // A name without a domain part is an account of this computer.
                        domain = MachineName;
                        user = fullUserName;
                    }

                    string qualifiedUserName = domain + "\\" + user;

                    // Only a custom account is checked by logging on with its password and then
                    // granted the service logon right. The default-account path skips both steps.
                    if (IsNotDefaultServiceUser)
                    {
                        commonArgs.UpdateProgres(Strings.AuthenticationChecking);

                        if (!impService.CanLogon(domain, user, password))
                        {
                            throw new ApplicationException(Strings.WronUserNamePassword);
                        }

                        commonArgs.UpdateProgres(Strings.Authorizing);

                        // The using block disposes the wrapper even when AddPrivileges throws.
                        using (var lsaWrapper = new LsaWrapper())
                        {
                            lsaWrapper.AddPrivileges(qualifiedUserName, "SeServiceLogonRight");
                        }
                    }

                    commonArgs.UpdateProgres(Strings.ChangingIntegratorServiceSettings);
                    // An existing service is kept as it is. Only its account is changed below, so
                    // its path is not rewritten here.
                    if (!servicesWrapper.DoesServiceExist())
                        servicesWrapper.CreateService(DisplayProductName, endPointPath, null, null, null);

                    // The default account is set as .\LocalSystem with an empty password. A custom
                    // account gets the qualified name and the password the user typed.
                    if (IsDefaultServiceUser)
                    {
                        servicesWrapper.ChangeUserWmi(@".\LocalSystem", "");
                    }
                    else
                    {
                        servicesWrapper.ChangeUserWmi(qualifiedUserName, password);
                    }

                    // The standalone application is stopped and its autostart entry removed, so
                    // only the service runs after the save.
                    StopApplicationCommand.Execute(null);
                    startupSetup.TurnOff(DisplayProductName);

                    commonArgs.UpdateProgres(Strings.StartingIntegratorService);
                    // Existence is checked again, so a service missing at this point is created
                    // before it is started.
                    if (servicesWrapper.DoesServiceExist())
                        servicesWrapper.StartService();
                    else
                    {
                        servicesWrapper.CreateService(DisplayProductName, endPointPath, null, null, null);
                        servicesWrapper.StartService();
                    }
                }
                // Reached only when no step threw. The chosen mode is persisted, and the reminder
                // is cleared. Its setter raises no event, so the change is announced here.
                UpdateStandaloneConfig();

                SaveRemainder = "";
                NotifyPropertyChanged("SaveRemainder");
            });

            // Applies only the autostart choice. The service and the stored config are left as
            // they are.
            _saveStartupModeCommand = new RelayCommand(_ =>
            {

                if (IsRunAtStartupChecked)
                    startupSetup.TurnOn(DisplayProductName);
                else
                    startupSetup.TurnOff(DisplayProductName);
            });

            // Combines RefreshServiceStatusCommand and saveAppCommand with the changes-applied
            // message, and runs them through BackroundProcessingCommand like data refresh.
            _saveServiceCommand = new BackroundProcessingCommand(this, "", new CompoundCommand<OverallViewModel>(commonArgs, Strings.ChangesApplied, RefreshServiceStatusCommand, saveAppCommand));
        }

        /// <summary>
        /// Raises the inverse property too, so controls bound to either stay in step.
        /// </summary>
        public bool IsOperationInProgress
        {
            get { return _IsOperationInProgress; }
            set
            {
                _IsOperationInProgress = value;
                NotifyPropertyChanged("IsOperationInProgress");
                NotifyPropertyChanged("IsNoOperationInProgress");
            }
        }

        public bool IsNoOperationInProgress
        {
            get
            {
                return !IsOperationInProgress;
            }
        }

        public int ProgressValue
        {
            get
            {
                return _ProgressValue;
            }
            set
            {
                _ProgressValue = value;
                NotifyPropertyChanged("ProgressValue");
            }
        }

        public string CurrentServiceStatusUI
        {
            get
            {
                return _CurrentServiceStatusUI;
            }
            set
            {
                _CurrentServiceStatusUI = value;
                NotifyPropertyChanged("CurrentServiceStatusUI");
            }
        }

        public string ServiceStartupUserUI
        {
            get
            {
                return _ServiceStartupUserUI;
            }
            set
            {
                _ServiceStartupUserUI = value;
                NotifyPropertyChanged("ServiceStartupUserUI");
            }
        }

        public bool IsServiceConfigured
        {
            get
            {
                return _IsServiceConfigured;
            }
            set
            {
                _IsServiceConfigured = value;
                NotifyPropertyChanged("IsServiceConfigured");
            }
        }

        /// <summary>
        /// Raises events only on an actual change, and raises the inverse IsNotDefaultServiceUser
        /// with it.
        /// </summary>
        public bool IsDefaultServiceUser
        {
            get
            {
                return _IsDefaultServiceUser;
            }
            set
            {
                var hasChanged = _IsDefaultServiceUser != value;
                _IsDefaultServiceUser = value;
                if (hasChanged)
                {
                    NotifyPropertyChanged("IsDefaultServiceUser");
                    NotifyPropertyChanged("IsNotDefaultServiceUser");
                }
            }
        }

        public bool IsNotDefaultServiceUser
        {
            get
            {
                return !IsDefaultServiceUser;
            }
        }

        /// <summary>
        /// IsUserEnabled's getter returns the inverse of this flag, so its bound value follows this
        /// property whatever its setter stores. IsRunAtStartupEnabled and SaveRemainder have plain
        /// setters, so their change events are raised here, and only when the flag really changed.
        /// </summary>
        public bool IsStartAsAppChecked
        {
            get
            {
                return _IsStartAsAppChecked;
            }
            set
            {
                var hasChanged = _IsStartAsAppChecked != value;
                _IsStartAsAppChecked = value;
                IsUserEnabled = !IsUserEnabled;
                IsRunAtStartupEnabled = _IsStartAsAppChecked;
                SaveRemainder = Strings.SaveChangeRemainder;

                if (hasChanged)
                {
                    NotifyPropertyChanged("IsStartAsAppChecked");
                    NotifyPropertyChanged("IsRunAtStartupEnabled");
                    NotifyPropertyChanged("IsUserEnabled");
                    NotifyPropertyChanged(nameof(SaveRemainder));
                }
            }
        }

        /// <summary>
        /// The reminder is set even when the value is unchanged, but it is announced only on a real
        /// change.
        /// </summary>
        public bool IsRunAtStartupChecked
        {
            get
            {
                return _IsRunAtStartupChecked;
            }
            set
            {
                var hasChanged = _IsRunAtStartupChecked != value;
                _IsRunAtStartupChecked = value;
                SaveRemainder = Strings.SaveChangeRemainder;
                if (hasChanged)
                {
                    NotifyPropertyChanged(nameof(IsRunAtStartupChecked));
                    NotifyPropertyChanged(nameof(SaveRemainder));
                }
            }
        }

        /// <summary>
        /// The getter ignores _IsUserEnabled and returns the inverse of the application-mode flag.
        /// The service account fields are editable only in service mode.
        /// </summary>
        public bool IsUserEnabled
        {
            get { return !_IsStartAsAppChecked; }
            set
            {
                var hasChanged = _IsUserEnabled != value;
                _IsUserEnabled = value;
                if (hasChanged)
                {
                    NotifyPropertyChanged("IsUserEnabled");
                }
            }
        }

        /// <summary>
        /// Raises no event itself. IsStartAsAppChecked announces changes to it.
        /// </summary>
        public bool IsRunAtStartupEnabled
        {
            get { return _IsRunAtStartupEnabled; }
            set { _IsRunAtStartupEnabled = value; }
        }

        public string SaveRemainder
        {
            get { return _SaveRemainder; }
            set { _SaveRemainder = value; }
        }

        public bool ServiceExists
        {
            get
            {
                return _ServiceExists;
            }
            set
            {
                _ServiceExists = value;
                NotifyPropertyChanged("ServiceExists");
                NotifyPropertyChanged("ServiceNotExists");
            }
        }

        public bool ServiceNotExists
        {
            get
            {
                return !ServiceExists;
            }
        }

        /// <summary>
        /// Read by the save command, trimmed and split into domain and user, as a custom service
        /// account.
        /// </summary>
        public string ServiceUserName
        {
            get
            {
                return _ServiceUserName;
            }
            set
            {
                _ServiceUserName = value;
                NotifyPropertyChanged("ServiceUserName");
            }
        }

        public string ServiceUserPassword
        {
            get
            {
                return _ServiceUserPassword;
            }
            set
            {
                _ServiceUserPassword = value;
                NotifyPropertyChanged("ServiceUserPassword");
            }
        }

        private string ServiceStatusText
        {
            get { return _ServiceStatusText; }
            set
            {
                _ServiceStatusText = value;
                NotifyPropertyChanged(nameof(ServiceStatusText));
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                return _closeCommand;
            }
        }

        public ICommand RefreshDataCommand
        {
            get
            {
                return _refreshDataCommand;
            }
        }

        public ICommand RefreshSiteConfigCommand
        {
            get
            {
                return _refreshSiteConfigCommand;
            }
        }

        public ICommand RefreshScopedCustomerIdCommand
        {
            get
            {
                return _refreshScopedCustomerIdCommand;
            }
        }

        public ICommand RunServiceCommand { get; private set; }

        public ICommand RunApplicationCommand { get; private set; }

        public ICommand StopApplicationCommand { get; private set; }

        public ICommand RefreshServiceStatusCommand { get; private set; }

        public ICommand SaveServiceCommand
        {
            get
            {
                return _saveServiceCommand;
            }
        }

        public ICommand SaveStartupModeCommand
        {
            get
            {
                return _saveStartupModeCommand;
            }
        }

        public bool IsScreenWarningStatus
        {
            get { return _IsScreenWarningStatus; }
            set
            {
                _IsScreenWarningStatus = value;
                NotifyPropertyChanged("IsScreenWarningStatus");
            }
        }

        public string ScreenActionText
        {
            get
            {
                return _ScreenActionText;
            }
            set
            {
                _ScreenActionText = value;
                NotifyPropertyChanged("ScreenActionText");
            }
        }

        public string IntegrationServiceAccountTabNameUI { get; set; }

        /// <summary>
        /// Does nothing while no one is subscribed.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Each call moves the bar half the remaining way to 100, rounded down:
        /// 0→50→75→87→93→96→98→99, then it stays at 99 because half of 1 floors to 0. It then
        /// blocks the calling thread for 120 ms.
        /// </summary>
        private void UpdateProgress(string text)
        {
            ScreenActionText = text;
            ProgressValue += Convert.ToInt32(Math.Floor((100 - ProgressValue) / 2d));
            Thread.Sleep(120);
        }

        /// <summary>
        /// Persists both check-box values from their fields. Called only after a save completes
        /// without an exception.
        /// </summary>
        private void UpdateStandaloneConfig()
        {
            var config = new ConfigInfo() { AppAsDefault = _IsStartAsAppChecked, RunAtStartup = _IsRunAtStartupChecked };
            StandaloneAppConfig.UpdateConfig(config);
        }

        /// <summary>
        /// Sets an absolute value, unlike UpdateProgress, and blocks the calling thread for 100 ms.
        /// </summary>
        private void SetProgress(int progress)
        {
            ProgressValue = progress;
            Thread.Sleep(100);
        }
    }
}
