/*
 * Initializes the MVVM Light dispatcher helper once, before any App instance exists.
 */
using GalaSoft.MvvmLight.Threading;
using System.Windows;

namespace AltTAPI_Test_Tool
{
    public partial class App : Application
    {
        static App()
        {
            DispatcherHelper.Initialize();
        }
    }
}
