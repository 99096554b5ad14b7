/*
 * Defines the data source contract: GetData reports either a DataItem or an error through a
 * callback. The run-time implementation calls back synchronously with a fixed title and a null
 * error.
 */
using System;

namespace AltTAPI_Test_Tool.Model
{
    public interface IDataService
    {
        void GetData(Action<DataItem, Exception> callback);
    }

    public class DataItem
    {
        public DataItem(string title)
        {
            Title = title;
        }

        public string Title
        {
            get;
            // Title can only be set through the constructor.
            private set;
        }
    }

    public class DataService : IDataService
    {
        public void GetData(Action<DataItem, Exception> callback)
        {
            DataItem item = new DataItem("Welcome to MVVM Light");
            callback(item, null);
        }
    }
}
