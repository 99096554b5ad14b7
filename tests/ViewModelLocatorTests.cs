using AltTAPI_Test_Tool.Model;
using AltTAPI_Test_Tool.ViewModel;
using CommonServiceLocator;
using System;
using Xunit;

namespace AltTAPI_Test_Tool.Tests
{
    /// <summary>
    /// The main window's line list is only filled when the registered data service calls back
    /// with no error, before GetData returns.
    /// </summary>
    public class ViewModelLocatorTests
    {
        [Fact]
        public void RegisteredDataServiceCallsBackAtOnceWithNoError()
        {
            new ViewModelLocator();
            IDataService dataService = ServiceLocator.Current.GetInstance<IDataService>();

            DataItem item = null;
            Exception error = new Exception("not called back");
            dataService.GetData((i, e) =>
            {
                item = i;
                error = e;
            });

            Assert.NotNull(item);
            Assert.Null(error);
        }
    }
}
