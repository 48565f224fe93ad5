/*
 * Presents a data source of TData as a WPF list and collection view of TModel, whose items are
 * built on first read and filled in later. Reading an index makes a placeholder model through the
 * factory, records a pending index range and starts a 100 ms dispatcher timer. Once 250 ms pass
 * with no further read, the tick asks the source for that range. The source answers through
 * UpdateAvailable, and the updater copies the data into the placeholder unless a newer update
 * number was already applied. Sort and filter changes reset Count to zero, clear the source cache
 * and queue the first page again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Threading;

namespace Fax.XamlTools
{
	/// <summary>
	/// Add, Insert, Remove, RemoveAt, CopyTo and the indexer setter all throw
	/// NotSupportedException, and Count changes only through the data source, a refresh or Clear.
	/// </summary>
	public class VirtualCollection<TModel, TData> : IList<TModel>, IList, ICollectionView, INotifyCollectionChanged, INotifyPropertyChanged
		where TModel : class
	{
		/// <summary>
		/// Called with an index to build the placeholder model that is shown before any data for
		/// that index arrives.
		/// </summary>
		public delegate TModel ModelFactoryDelegate (int index);
		/// <summary>
		/// Fills an existing model in place, so an update raises no collection change.
		/// </summary>
		public delegate void ModelUdpateDelegate (int index, TModel model, TData data);

		private readonly ModelFactoryDelegate modelFactory;
		private readonly ModelUdpateDelegate modelUpdater;
		/// <summary>
		/// Its Count is the collection's Count, and its entries become real on first read.
		/// </summary>
		private readonly Fax.Collections.SparseList<ModelWrapper> sparseList = new Fax.Collections.SparseList<ModelWrapper>(true);

		private IVirtualSource<TData> dataSource;
		private bool isDeferred;
		/// <summary>
		/// Index most recently read through the indexer, null until the first read.
		/// </summary>
		private int? mostRecentlyRequestedIndex;
		private string filterText;
		private readonly SortDescriptionCollection sorts;
		private readonly ObservableCollection<TModel> selectedItems;
		/// <summary>
		/// Kept until a refresh actually runs, so a sort change made during a deferral still clears
		/// the selection when the deferral ends.
		/// </summary>
		private bool isUserDrivenRefresh;
		private readonly object syncRoot = new object ();
		private readonly DispatcherTimer loadCheckTimer;
		/// <summary>
		/// Range waiting to be requested, stamped with the time it was last renewed; it is null
		/// until the first read or refresh with a source.
		/// </summary>
		private RequestInfo? latestRequestInfo;
		/// <summary>
		/// Time stamp of the last RequestInfo sent, used to avoid sending the same request twice.
		/// </summary>
		private DateTime processRequestTime;
		private int itemsPerPage;

		/// <summary>
		/// The timer starts here already; with no request pending, its first tick stops it again.
		/// </summary>
		public VirtualCollection (ModelFactoryDelegate modelFactory, ModelUdpateDelegate modelUpdater, int defaultItemsPerPage, SortDescription? initialSort = null, string initialFilterText = null) {
			this.modelFactory = modelFactory;
			this.modelUpdater = modelUpdater;
			ItemsPerPage = defaultItemsPerPage;
			selectedItems = new ObservableCollection<TModel> ();

			sorts = new SortDescriptionCollection ();
			if (initialSort.HasValue) {
				sorts.Add (initialSort.Value);
			}
			((INotifyCollectionChanged)sorts).CollectionChanged += (s, e) =>  {
				SortChanged ();
			};

			filterText = initialFilterText ?? "";

			loadCheckTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds (0.1) };
			loadCheckTimer.Tick += (s, e) => PageCheckTimerTick ();
			loadCheckTimer.Start ();
		}

		public IVirtualSource<TData> DataSource {
			get {
				return dataSource;
			}
			set {
				// Unhooks the old source first so that its events no longer reach these handlers.
				if (dataSource != null) {
					dataSource.TotalCountUpdated -= DataSourceTotalCountUpdated;
					dataSource.UpdateAvailable -= DataSourceUpdateAvailable;
					dataSource.DataSetChanged -= DataSourceDataSetChanged;
				}

				dataSource = value;

				if (dataSource != null) {
					dataSource.TotalCountUpdated += DataSourceTotalCountUpdated;
					dataSource.UpdateAvailable += DataSourceUpdateAvailable;
					dataSource.DataSetChanged += DataSourceDataSetChanged;
					dataSource.SetPageSize (ItemsPerPage);
					// Takes the new source's total as Count, which raises a Reset when the value
					// differs.
					Count = dataSource.TotalCount;
					// A range read before the source was set is sent now.
					loadCheckTimer.Start ();
				} else {
					Count = 0;
				}
			}
		}

		void DataSourceTotalCountUpdated (object sender, EventArgs e) {
			Count = dataSource.TotalCount;
		}

		void DataSourceUpdateAvailable (object sender, VirtualSourceUpdateAvailableEventArgs<TData> e) {
			var modelWrapper = GetFromSparse (e.Index);
			if (modelWrapper == null) {
				// This can happen if we get a new count, and this user request arrived before the underlying collection actually resizes.
				// Safe to just ignore since this update will have been superceeded by a DataSetChanged notification.
				return;
			}

			// If this response came back w/ an older USN, no-op.
			if (e.Usn <= modelWrapper.Usn) {
				return;
			}

			// Example: a wrapper at Usn 3 ignores updates 2 and 3, then applies 4 and holds 4. A
			// new wrapper starts at 0, so only positive numbers are ever applied.
			modelWrapper.Usn = e.Usn;
			modelUpdater (e.Index, modelWrapper.Model, e.Data);
		}

		/// <summary>
		/// Writes the current visible range into the event args, which hands it back to the source
		/// that raised the event; nothing else changes here.
		/// </summary>
		void DataSourceDataSetChanged (object sender, VirtualSourceDataSetChangedEventArgs e) {
			int fromIndex, toIndex;
			GetVisibleIndices (out fromIndex, out toIndex);
			e.FromIndex = fromIndex;
			e.ToIndex = toIndex;
		}

		void SortChanged () {
			Refresh (true);
		}

		void FilterChanged () {
			Refresh (true);
		}

		public void Refresh (bool userRequested) {
			// The |= keeps a user request pending across deferred or non-user calls until
			// ICollectionView.Refresh consumes it.
			isUserDrivenRefresh |= userRequested;
			if (!isDeferred) {
				((ICollectionView)this).Refresh ();
			}
		}

		void ICollectionView.Refresh () {
			if (isDeferred) {
				return;
			}

			if (isUserDrivenRefresh && SelectedItems.Count > 0) {
				SelectedItems.Clear ();
			}
			isUserDrivenRefresh = false;

			// This immediately trigger an update of the entire list.
			// It's important that this reset happens before we enqueue
			// our new request for data.
			Count = 0;

			// Without a source, only the reset happens and nothing is queued.
			if (dataSource != null) {
				dataSource.ClearCache ();

				int fromIndex, toIndex;
				GetVisibleIndices (out fromIndex, out toIndex);
				// The fresh time stamp makes the tick wait 250 ms and then send the range, even if
				// the same range was sent before.
				latestRequestInfo = new RequestInfo (fromIndex, toIndex);
				loadCheckTimer.Start ();
			}
		}

		/// <summary>
		/// Returns null for indices at or past Count. Otherwise it returns the wrapper at that
		/// index, built with modelFactory when the slot has no real entry yet.
		/// </summary>
		private ModelWrapper GetFromSparse (int index) {
			if (index >= sparseList.Count) {
				// This can happen if we get a new count, and this user request arrived before the underlying collection actually resizes.
				// Safe to just ignore since this will be superceeded by a DataSetChanged notification.
				return null;
			}

			return sparseList.GetOrMakeReal (index, () => new ModelWrapper { Model = modelFactory (index) });
		}

		private void GetVisibleIndices (out int fromIndex, out int toIndex) {
			// Before any indexer read, the range is the first page, for example 0 to 19 for 20
			// items per page.
			if (mostRecentlyRequestedIndex == null) {
				fromIndex = 0;
				toIndex = fromIndex + ItemsPerPage - 1;
				return;
			}

			mostRecentlyRequestedIndex = 0;
			fromIndex = Math.Max (0, mostRecentlyRequestedIndex.Value - ItemsPerPage + 1);
			toIndex = mostRecentlyRequestedIndex.Value + ItemsPerPage - 1;
		}

		public ObservableCollection<TModel> SelectedItems {
			get {
				return selectedItems;
			}
		}

		public IEnumerable<TModel> RealItems {
			get {
				// Lists only the entries already made real by a read.
				return sparseList.RealItems.Select (item => item.Item.Model);
			}
		}

		public int RealCount {
			get {
				return sparseList.RealCount;
			}
		}

		public int ItemsPerPage {
			get {
				return itemsPerPage;
			}
			// The new size goes straight to the current source; no refresh is triggered.
			set {
				itemsPerPage = value;
				if (dataSource != null) {
					dataSource.SetPageSize (itemsPerPage);
				}
			}
		}

		public int Count {
			get {
				return sparseList.Count;
			}

			private set {
				// Setting an equal value raises nothing. Any change raises a Reset rather than
				// item-level events, so bound views read their items again through the indexer.
				if (sparseList.Count != value) {
					sparseList.Count = value;
					FireCollectionChanged (new NotifyCollectionChangedEventArgs (NotifyCollectionChangedAction.Reset));
					FirePropertyChanged ("Count");
				}
			}
		}

		TModel IList<TModel>.this [int index] {
			get {
				// Recorded before the bounds check, so even an out-of-range read updates it.
				mostRecentlyRequestedIndex = index;

				ModelWrapper modelWrapper = GetFromSparse (index);
				if (modelWrapper == null) {
					return null;
				}

				if (latestRequestInfo != null) {
					// Expand the request range around a central index
					int fromIndex = Math.Min (index, latestRequestInfo.Value.From);
					int toIndex = Math.Max (index, latestRequestInfo.Value.To);
					if (toIndex - fromIndex + 1 > ItemsPerPage) {
						if (index < latestRequestInfo.Value.From) {
							toIndex = index + (ItemsPerPage - 1);
						}

						if (index > latestRequestInfo.Value.To) {
							fromIndex = index - (ItemsPerPage - 1);
						}
					}

					// A new RequestInfo is made even when the range is unchanged, which renews its
					// time stamp and delays the send while reads keep coming.
					latestRequestInfo = new RequestInfo (fromIndex, toIndex);
				} else {
					latestRequestInfo = new RequestInfo (index, index);
				}
				loadCheckTimer.Start ();

				return modelWrapper.Model;
			}

			set {
				throw new NotSupportedException ("Can't think of a good reason why anyone should set this externally -- all updates should be done internally.");
			}
		}

		private void PageCheckTimerTick () {
			RequestInfo? request = latestRequestInfo;

			// The timer runs only while a request waits, so a collection its view has dropped is
			// not kept alive by the dispatcher; the next request starts it again.
			if (request == null || dataSource == null) {
				loadCheckTimer.Stop ();
				return;
			}

			// Have to wait at least 1/4 of a second since the latest request before getting anything to avoid spamming.
			if (DateTime.Now - request.Value.Time < TimeSpan.FromMilliseconds (250)) {
				return;
			}
			loadCheckTimer.Stop ();

			// No-op if we've already made this request.
			if (processRequestTime == request.Value.Time) {
				return;
			}
			processRequestTime = request.Value.Time;

			// The pending range stays set after the send, so a later read widens it from there.
			dataSource.RequestUpdate (request.Value.From, request.Value.To);
		}

		/// <summary>
		/// Deferral is a single flag: disposing any returned object ends it and runs the view
		/// refresh.
		/// </summary>
		public IDisposable DeferRefresh () {
			isDeferred = true;
			return new DeferredRefresh (this);
		}

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		public event CurrentChangingEventHandler CurrentChanging;

		public event EventHandler CurrentChanged;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Enumeration throws, so foreach and LINQ over this collection fail; items are read only
		/// through the indexer.
		/// </summary>
		public IEnumerator<TModel> GetEnumerator () {
			throw new NotSupportedException ("Doesn't make sense with this type of collection.");
		}

		IEnumerator IEnumerable.GetEnumerator () {
			throw new NotSupportedException ("Doesn't make sense with this type of collection.");
		}

		void ICollection<TModel>.Add (TModel item) {
			throw new NotSupportedException ("Doesn't make sense with this type of collection.");
		}

		int IList.Add (object value) {
			throw new NotSupportedException ("Doesn't make sense with this type of collection.");
		}

		/// <summary>
		/// Compares by reference, while IndexOf uses the default equality comparer, so the two can
		/// disagree for models that override Equals.
		/// </summary>
		public bool Contains (TModel item) {
			return sparseList.Any (x => ReferenceEquals (x.Model, item));
		}

		bool ICollectionView.Contains (object item) {
			return Contains (item as TModel);
		}

		bool IList.Contains (object value) {
			return Contains (value as TModel);
		}

		public void Clear () {
			// Enqueue a full refresh for all indices.
			Count = 0;
			// lazily force a full refresh
			FirePropertyChanged ("");
		}

		public int IndexOf (TModel item) {
			return sparseList.IndexOfFirst (v => EqualityComparer<TModel>.Default.Equals(v.Model, item));
		}

		int IList.IndexOf (object value) {
			return IndexOf (value as TModel);
		}

		void IList<TModel>.Insert (int index, TModel item) {
			throw new NotSupportedException ("Doesn't make sense with this type of collection.");
		}

		void IList.Insert (int index, object value) {
			throw new NotSupportedException ("Doesn't make sense with this type of collection.");
		}

		bool ICollection<TModel>.Remove (TModel item) {
			throw new NotSupportedException ("Doesn't make sense with this type of collection.");
		}

		void IList.Remove (object value) {
			throw new NotSupportedException ("Doesn't make sense with this type of collection.");
		}

		void IList<TModel>.RemoveAt (int index) {
			throw new NotSupportedException ("Doesn't make sense with this type of collection.");
		}

		void IList.RemoveAt (int index) {
			throw new NotSupportedException ("Doesn't make sense with this type of collection.");
		}

		object IList.this [int index] {
			get {
				return ((IList<TModel>)this) [index];
			}
			set {
				((IList<TModel>)this) [index] = value as TModel;
			}
		}

		bool IList.IsFixedSize {
			get {
				return false;
			}
		}

		public void CopyTo (TModel [] array, int arrayIndex) {
			throw new NotSupportedException ("Doesn't make sense with this type of collection.");
		}

		void ICollection.CopyTo (Array array, int index) {
			throw new NotSupportedException ("Doesn't make sense with this type of collection.");
		}

		object ICollection.SyncRoot {
			get {
				return syncRoot;
			}
		}

		bool ICollection.IsSynchronized {
			get {
				return false;
			}
		}

		public bool IsReadOnly {
			get {
				return sparseList.IsReadOnly;
			}
		}

		/// <summary>
		/// Each move reads the item through the indexer, so it also queues a load for that
		/// position, and it returns true whatever the position.
		/// </summary>
		bool ICollectionView.MoveCurrentToFirst () {
			FireCurrentChanging ();
			CurrentPosition = 0;
			CurrentItem = ((IList)this) [CurrentPosition];
			FireCurrentChanged ();
			return true;
		}

		bool ICollectionView.MoveCurrentToLast () {
			FireCurrentChanging ();
			CurrentPosition = Count - 1;
			CurrentItem = ((IList)this) [CurrentPosition];
			FireCurrentChanged ();
			return true;
		}

		bool ICollectionView.MoveCurrentToNext () {
			FireCurrentChanging ();
			CurrentPosition += 1;
			CurrentItem = ((IList)this) [CurrentPosition];
			FireCurrentChanged ();
			return true;
		}

		bool ICollectionView.MoveCurrentToPrevious () {
			FireCurrentChanging ();
			CurrentPosition -= 1;
			CurrentItem = ((IList)this) [CurrentPosition];
			FireCurrentChanged ();
			return true;
		}

		bool ICollectionView.MoveCurrentTo (object item) {
			FireCurrentChanging ();
			CurrentPosition = IndexOf (item as TModel);
			CurrentItem = ((IList)this) [CurrentPosition];
			FireCurrentChanged ();

			// Returns false when IndexOf gave a negative position.
			return CurrentPosition >= 0;
		}

		bool ICollectionView.MoveCurrentToPosition (int position) {
			FireCurrentChanging ();
			CurrentPosition = position;
			CurrentItem = ((IList)this) [CurrentPosition];
			FireCurrentChanged ();
			return true;
		}

		CultureInfo ICollectionView.Culture { get; set; }

		/// <summary>
		/// Exposes the sparse list itself, whose items are wrappers rather than models.
		/// </summary>
		IEnumerable ICollectionView.SourceCollection {
			get {
				return sparseList;
			}
		}

		Predicate<object> ICollectionView.Filter {
			get { throw new InvalidOperationException ("ICollectionView.Filter is not implemented; use Filter instead."); }
			set { throw new InvalidOperationException ("ICollectionView.Filter is not implemented; use Filter instead."); }
		}

		public string FilterText {
			get {
				return filterText;
			}

			set {
				// Only a changed value triggers a user refresh.
				if (filterText != value) {
					filterText = value;
					FilterChanged ();
				}
			}
		}

		public bool CanFilter {
			get {
				return dataSource != null;
			}
		}

		public SortDescriptionCollection SortDescriptions {
			get {
				return sorts;
			}
		}

		bool ICollectionView.CanSort {
			get {
				return dataSource != null;
			}
		}

		bool ICollectionView.CanGroup {
			get {
				return false;
			}
		}

		ObservableCollection<GroupDescription> ICollectionView.GroupDescriptions {
			get {
				throw new NotSupportedException ();
			}
		}

		ReadOnlyObservableCollection<object> ICollectionView.Groups {
			get {
				throw new NotSupportedException ();
			}
		}

		bool ICollectionView.IsEmpty {
			get { return sparseList.Count == 0; }
		}

		public object CurrentItem {
			get;
			private set;
		}

		/// <summary>
		/// Set only by the MoveCurrent methods; a refresh leaves it as it is.
		/// </summary>
		public int CurrentPosition {
			get;
			private set;
		}

		bool ICollectionView.IsCurrentAfterLast {
			get { return false; }
		}

		bool ICollectionView.IsCurrentBeforeFirst {
			get { return false; }
		}

		#region XamlTools.VirtualCollection Helpers

		void FireCurrentChanging () {
			if (CurrentChanging != null) {
				// Passes false for isCancelable, so handlers cannot veto the move.
				CurrentChanging (this, new CurrentChangingEventArgs (false));
			}
		}

		void FireCurrentChanged () {
			if (CurrentChanged != null) {
				CurrentChanged (this, EventArgs.Empty);
			}

			FirePropertyChanged ("CurrentPosition");
			FirePropertyChanged ("CurrentItem");
		}

		void FirePropertyChanged (string propertyName) {
			if (PropertyChanged != null) {
				PropertyChanged (this, new PropertyChangedEventArgs (propertyName));
			}
		}

		void FireCollectionChanged (NotifyCollectionChangedEventArgs args) {
			if (CollectionChanged != null) {
				CollectionChanged (this, args);
			}
		}
		#endregion

		/// <summary>
		/// Pairs a model with the highest update number applied to it.
		/// </summary>
		private class ModelWrapper
		{
			public TModel Model;
			public int Usn;
		}

		private class DeferredRefresh : IDisposable
		{
			private readonly VirtualCollection<TModel, TData> collection;

			public DeferredRefresh (VirtualCollection<TModel, TData> collection) {
				this.collection = collection;
			}

			public void Dispose () {
				// The flag is cleared before the refresh, because ICollectionView.Refresh returns
				// early while deferred.
				collection.isDeferred = false;
				((ICollectionView)collection).Refresh ();
			}
		}

		private struct RequestInfo
		{
			/// <summary>
			/// Stamped at construction; it sets the 250 ms wait and is the value compared with
			/// processRequestTime.
			/// </summary>
			public readonly DateTime Time;
			public readonly int From;
			public readonly int To;

			public RequestInfo (int from, int to) {
				Time = DateTime.Now;
				From = from;
				To = to;
			}
		}
	}
}
