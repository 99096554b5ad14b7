/*
 * Exposes bindable TAPI state and commands for the main view. The constructor creates and
 * initializes a TapiManager and collects its line names. It then fetches the welcome title through
 * IDataService, whose callback also publishes the line names, and finally builds every command.
 * Each setter notifies only on change, and the Can* and SelectedTapiLine setters also re-query a
 * command, so the commands must exist before those setters run. The partial helper file holds the
 * command actions and line event handlers, which share MyTapiManager, MyTapiLine and MyCurrentCall
 * with this file.
 */
using AltTAPI_Test_Tool.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using PTM.Atapi;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace AltTAPI_Test_Tool.ViewModel
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// <para>
    /// Use the <strong>mvvminpc</strong> snippet to add bindable properties to this ViewModel.
    /// </para>
    /// <para>
    /// You can also use Blend to data bind with the tool's support.
    /// </para>
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public partial class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// The <see cref="WelcomeTitle" /> property's name.
        /// </summary>
        public const string WelcomeTitlePropertyName = "WelcomeTitle";
        /// <summary>
        /// These are notification names passed to RaisePropertyChanged; each must equal its
        /// property's name, or bindings to that property will not refresh.
        /// </summary>
        public const string TAPIMessagesPropertyName = "TapiMessages";
        public const string TapiLinesPropertyName = "TapiLines";
        public const string DialNumberPropertyName = "DialNumber";        
        public const string TapiLineStatusPropertyName = "TapiLineStatus";
        public const string SelectedTapiLinePropertyName = "SelectedTapiLine";
        public const string TapiInitializedPropertyName = "TapiInitialized";

        private readonly IDataService _dataService;
        /// <summary>
        /// Created in the constructor; if the TapiManager constructor throws, this stays null while
        /// the view model still finishes building.
        /// </summary>
        PTM.Atapi.TapiManager MyTapiManager;
        /// <summary>
        /// Set by InitializeLine to the line that was monitored; Dial calls MakeCall on it.
        /// </summary>
        PTM.Atapi.TapiLine MyTapiLine;
        /// <summary>
        /// Holds the call from the last successful Dial or the last Offering call-state event;
        /// Drop, Transfer, Accept and Answer all act on it.
        /// </summary>
        PTM.Atapi.TapiCall MyCurrentCall;

       

        #region Commands
        /// <summary>
        /// Each command field is assigned once in the constructor and exposed through a property
        /// with a private setter.
        /// </summary>
        private RelayCommand _dialCommand;

        public RelayCommand DialCommand
        {
            get { return _dialCommand; }
            private set { _dialCommand = value; }
        }

        private RelayCommand _initializeCommand;

        public RelayCommand InitializeCommand
        {
            get { return _initializeCommand; }
            private set { _initializeCommand = value; }
        }

        private RelayCommand _answerCommand;

        public RelayCommand AnswerCommand
        {
            get { return _answerCommand; }
            private set { _answerCommand = value; }
        }

        private RelayCommand _acceptCommand;

        public RelayCommand AcceptCommand
        {
            get { return _acceptCommand; }
            private set { _acceptCommand = value; }
        }

        private RelayCommand _declineCommand;

        public RelayCommand DeclineCommand
        {
            get { return _declineCommand; }
            private set { _declineCommand = value; }
        }

        private RelayCommand _dropCommand;

        public RelayCommand DropCommand
        {
            get { return _dropCommand; }
            private set { _dropCommand = value; }
        }

        private RelayCommand _copyCommand;

        public RelayCommand CopyCommand
        {
            get { return _copyCommand; }
            private set { _copyCommand = value; }
        }

        private RelayCommand _clearCommand;

        public RelayCommand ClearCommand
        {
            get { return _clearCommand; }
            private set { _clearCommand = value; }
        }

        private RelayCommand _transferCommand;

        public RelayCommand TransferCommand
        {
            get { return _transferCommand; }
            private set { _transferCommand = value; }
        }

        #endregion Commands


        /// <summary>
        /// TapiMaanger
        /// </summary>
        public TapiManager MyTapiManagerProperty
        {
            // Read by MainWindow.OnClosing to shut the manager down after the line is closed.
            get { return MyTapiManager; }
            set { MyTapiManager = value; }
        }

        /// <summary>
        /// TapiLine
        /// </summary>
        public TapiLine MyTapiLineProperty
        {
            get { return MyTapiLine; }
            set { MyTapiLine = value; }
        }

        private string _welcomeTitle = string.Empty;

        /// <summary>
        /// Gets the WelcomeTitle property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string WelcomeTitle
        {
            get
            {
                return _welcomeTitle;
            }

            set
            {
                // Equal values return early, so bound views are only notified of real changes.
                if (_welcomeTitle == value)
                {
                    return;
                }

                _welcomeTitle = value;
                RaisePropertyChanged(WelcomeTitlePropertyName);
            }
        }

        private string _tapiMessages = string.Empty;
        public string TapiMessages
        {
            get
            {
                return _tapiMessages;
            }

            set
            {
                if (_tapiMessages == value)
                {
                    return;
                }

                // Handlers build the log by appending with +=, so each append replaces the whole
                // string and raises one notification.
                _tapiMessages = value;
                RaisePropertyChanged(TAPIMessagesPropertyName);
            }
        }



        /// <summary>
        /// Starts empty and is replaced, not filled, by the constructor's data callback.
        /// </summary>
        private ObservableCollection<string> _tapiLines = new ObservableCollection<string>();

        /// <summary>
        /// Gets the TapiLines property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public ObservableCollection<string> TapiLines
        {
            get
            {
                return _tapiLines;
            }

            set
            {
                // Compares references, so assigning any new collection notifies even when its
                // items are the same.
                if (_tapiLines == value)
                {
                    return;
                }

                _tapiLines = value;
                RaisePropertyChanged(TapiLinesPropertyName);
            }
        }



        private string _dialNumber = string.Empty;
        /// <summary>
        /// Number to dial
        /// </summary>
        public string DialNumber
        {
            get
            {
                return _dialNumber;
            }

            set
            {
                if (_dialNumber == value)
                {
                    return;
                }

                // Dial passes this value unchanged to MakeCall; nothing here rejects an empty
                // number.
                _dialNumber = value;
                RaisePropertyChanged(DialNumberPropertyName);
            }
        }



        /// <summary>
        /// Tapi Initialization Status
        /// </summary>
        private bool _tapiInitialized = false;
        public bool TapiInitialized
        {
            get
            {
                return _tapiInitialized;
            }
            set
            {
                if (_tapiInitialized == value)
                    return;

                _tapiInitialized = value;
                RaisePropertyChanged(TapiInitializedPropertyName);
            }
        }

        /// <summary>
        /// TAPI line status
        /// </summary>
        private string _tapiLineStatus = string.Empty;
        public string TapiLineStatus
        {
            get
            {
                return _tapiLineStatus;
            }

            set
            {
                if (_tapiLineStatus == value)
                {
                    return;
                }

                // InitializeLine sets this to a line name plus Initialized or Failed, or to an
                // error text when no line matches.
                _tapiLineStatus = value;
                RaisePropertyChanged(TapiLineStatusPropertyName);
            }
        }

        private string _selectedTapiLine = string.Empty;
        public string SelectedTapiLine
        {
            get
            {
                return _selectedTapiLine;
            }

            set
            {
                if (_selectedTapiLine != value)
                {
                    _selectedTapiLine = value;
                    RaisePropertyChanged(SelectedTapiLinePropertyName);
                    // _initializeCommand must already be assigned, so this setter must not run
                    // before the constructor has created the command.
                    _initializeCommand.RaiseCanExecuteChanged();
                }
            }
        }

        private bool _canAccept;
        public bool CanAccept
        {
            get
            {
                return _canAccept;
            }

            set
            {
                if (_canAccept != value)
                {
                    // Set by line_CallStateChanged from the call's features, directly on the
                    // thread that raises that event; Accept resets it after acting.
                    _canAccept = value;
                    RaisePropertyChanged("CanAccept");
                    _acceptCommand.RaiseCanExecuteChanged();
                }
            }
        }
        private bool _canAnswer;
        public bool CanAnswer
        {
            get
            {
                return _canAnswer;
            }

            set
            {
                if (_canAnswer != value)
                {
                    // Updated from the call's CanAnswer feature on each call-state event and reset
                    // by Answer.
                    _canAnswer = value;
                    RaisePropertyChanged("CanAnswer");
                    _answerCommand.RaiseCanExecuteChanged();

                }
            }
        }
        private bool _canDial;
        public bool CanDial
        {
            get
            {
                return _canDial;
            }

            set
            {
                if (_canDial != value)
                {
                    // Set on the UI thread: true when a call becomes Disconnected or Idle, false
                    // for other states, and true once a line is monitored.
                    _canDial = value;
                    RaisePropertyChanged("CanDial");
                    _dialCommand.RaiseCanExecuteChanged();

                }
            }
        }
        private bool _canDrop;
        public bool CanDrop
        {
            get
            {
                return _canDrop;
            }

            set
            {
                if (_canDrop != value)
                {
                    // Marshalled to the UI thread from each call-state event; Drop sets it false
                    // whether or not dropping succeeded.
                    _canDrop = value;
                    RaisePropertyChanged("CanDrop");
                    _dropCommand.RaiseCanExecuteChanged();

                }
            }
        }

        private bool _canTransfer;
        public bool CanTransfer
        {
            get
            {
                return _canTransfer;
            }

            set
            {
                if (_canTransfer != value)
                {
                    // Mirrors the call's CanBlindTransfer feature on each call-state event;
                    // Transfer resets it.
                    _canTransfer = value;
                    RaisePropertyChanged("CanTransfer");
                    _transferCommand.RaiseCanExecuteChanged();

                }
            }
        }

        /// <summary>
        /// The <see cref="MainViewModel"/> class.
        /// </summary>
        public MainViewModel(IDataService dataService)
        {
            // Names are gathered first and published later inside the data callback, so TapiLines
            // is assigned once.
            List<String> lines = new List<String>();
            try
            {
                MyTapiManager = new PTM.Atapi.TapiManager("TelephoneIntegration");
                // When Initialize returns false, no names are gathered. Null entries are skipped,
                // so a manager with three lines, one of them null, yields two names.
                if ( MyTapiManager != null &&  MyTapiManager.Initialize())
                {
                    foreach (TapiLine tapiLine in MyTapiManager.Lines)
                    {
                        if (tapiLine != null)
                            lines.Add(tapiLine.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure here is only shown in a message box; construction continues, leaving
                // the line list empty or partial.
                System.Windows.MessageBox.Show(ex.Message + " at: " + ex.StackTrace);   
            }

            _dataService = dataService;
            // DataService invokes the callback synchronously, so WelcomeTitle and TapiLines are
            // set before any command below exists; neither setter touches a command.
            _dataService.GetData(
                (item, error) =>
                {
                    if (error != null)
                    {
                        // On error, neither the title nor the line names are published, and
                        // TapiLines keeps its empty collection.
                        return;
                    }

                    WelcomeTitle = item.Title;
                    TapiLines = new ObservableCollection<string>(lines);
                });

            // Every CanExecute delegate returns true, so the Can* flags do not change whether a
            // command can run.
            _dialCommand = new RelayCommand(() => Dial(),
                () => { return true; });

            _acceptCommand = new RelayCommand(() => Accept(),
                ()=> { return true; });

            _answerCommand = new RelayCommand(() => Answer(),
                () => { return true; });

            // Decline and Drop both run Drop on MyCurrentCall.
            _declineCommand = new RelayCommand(() => Drop(),
                () => { return true; });

            _dropCommand = new RelayCommand(() => Drop(),
                () => { return true; });

            _initializeCommand = new RelayCommand(() => InitializeLine(),
                () => { return true; });

            _copyCommand = new RelayCommand(() => {
                // Clipboard errors are swallowed, so a failed copy leaves no message.
                try
                {
                    System.Windows.Clipboard.SetText(TapiMessages);
                }
                catch
                {
                }
            },
             () => { return true; });

            // Assigning an empty string raises a notification unless the log was already empty.
            _clearCommand = new RelayCommand(() => { TapiMessages = string.Empty; }, 
                ()=>{ return true; });

            _transferCommand = new RelayCommand(() => Transfer(),
                () => { return true; });
          

        }

        /// <summary>
        /// Cleans up all the resources.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
