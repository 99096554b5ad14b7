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
        /// Closes the line before shutting the manager down. Nothing happens if no line was ever
        /// monitored, so the manager is not shut down then.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (this.DataContext != null)
            {
                MainViewModel viewModel = this.DataContext as MainViewModel;
                if (viewModel != null && viewModel.MyTapiLineProperty != null)
                {
                    viewModel.MyTapiLineProperty.Close();
                    viewModel.MyTapiManagerProperty.Shutdown();
                }
            }
        }
    }
}
