using System;

namespace Fax.XamlTools
{
    /// <summary>
    /// A paged data source for <see cref="VirtualCollection{TModel,TData}"/>: it reports its total
    /// count and delivers rows asynchronously through <see cref="UpdateAvailable"/>.
    /// </summary>
    public interface IVirtualSource<T>
    {
        int TotalCount { get; }

        event EventHandler TotalCountUpdated;

        /// <summary>Raised for each row delivered after <see cref="RequestUpdate"/>.</summary>
        event EventHandler<VirtualSourceUpdateAvailableEventArgs<T>> UpdateAvailable;

        /// <summary>Raised when the whole data set changed; the handler fills in the range it shows.</summary>
        event EventHandler<VirtualSourceDataSetChangedEventArgs> DataSetChanged;

        void SetPageSize(int pageSize);

        /// <summary>Asks for the rows from <paramref name="fromIndex"/> to <paramref name="toIndex"/>.</summary>
        void RequestUpdate(int fromIndex, int toIndex);

        void ClearCache();
    }

    public class VirtualSourceUpdateAvailableEventArgs<T> : EventArgs
    {
        public VirtualSourceUpdateAvailableEventArgs(int index, int usn, T data)
        {
            Index = index;
            Usn = usn;
            Data = data;
        }

        public int Index { get; private set; }

        /// <summary>Update sequence number; a row ignores updates older than the one it has.</summary>
        public int Usn { get; private set; }

        public T Data { get; private set; }
    }

    public class VirtualSourceDataSetChangedEventArgs : EventArgs
    {
        /// <summary>The first row the collection shows, set by the collection.</summary>
        public int FromIndex { get; set; }

        /// <summary>The last row the collection shows, set by the collection.</summary>
        public int ToIndex { get; set; }
    }
}
