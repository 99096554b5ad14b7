/*
 * Hosts the main window; closing it runs the locator's cleanup, and a separate handler can close
 * the view model's monitored TAPI line and then shut its manager down.
 */
using AltTAPI_Test_Tool.ViewModel;
using System.ComponentModel;
using System.Windows;

namespace AltTAPI_Test_Tool
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            Closing += (s, e) => ViewModelLocator.Cleanup();
        }

        /// <summary>
        /// Closes the line, if one was monitored, before shutting the manager down.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (this.DataContext != null)
            {
                // The as-cast yields null for any other DataContext type, so both steps are then
                // skipped.
                MainViewModel viewModel = this.DataContext as MainViewModel;
                if (viewModel != null && viewModel.MyTapiLineProperty != null)
                {
                    viewModel.MyTapiLineProperty.Close();
                }
                if (viewModel != null && viewModel.MyTapiManagerProperty != null)
                {
                    viewModel.MyTapiManagerProperty.Shutdown();
                }
            }
        }
    }
}
