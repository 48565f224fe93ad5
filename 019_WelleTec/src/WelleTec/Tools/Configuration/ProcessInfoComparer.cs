/*
 * Orders ProcessInfo entries by a list of criteria taken in turn. A later criterion is consulted
 * only when all earlier ones tie.
 */
namespace WelleTec.Tools.Configuration {
	using System;
	using System.Collections.Generic;

	public class ProcessInfoComparer: IComparer<ProcessInfo> {
		protected PICSortCriteria[] list;
		public ProcessInfoComparer(PICSortCriteria[] list){
			// A null or empty criteria array is rejected because Compare always reads
			// this.list[0].
			if (list == null || list.Length == 0){
				throw new Exception("Must specify at least one sort criteria.");
			}
			this.list = list;
		}

		#region IComparer Members

		public int Compare(object x, object y) {
			ProcessInfo a = (ProcessInfo)x;
			ProcessInfo b = (ProcessInfo)y;
			return Compare(a, b, 0);
		}
		/// <summary>
		/// Recurses on the next index while the result is zero. With {StartOrder, Display}, two
		/// entries with a StartOrder of 2 fall through to a display-name comparison. Criteria with
		/// no matching branch leave rc at zero.
		/// </summary>
		protected int Compare(ProcessInfo a, ProcessInfo b, int index) {
			int rc = 0;
			PICSortCriteria curOp = this.list[index];
			if (curOp == PICSortCriteria.Display) {
				rc = String.Compare(a.DisplayName, b.DisplayName);
			} else if (curOp == PICSortCriteria.Type) {
				rc = String.Compare(a.Type.ToString(), b.Type.ToString());
			} else if (curOp == PICSortCriteria.Exe) {
				rc = String.Compare(a.ExeFile, b.ExeFile);
			} else if (curOp == PICSortCriteria.Publisher) {
				rc = String.Compare(a.Publisher, b.Publisher);
			} else if (curOp == PICSortCriteria.StartOrder) {
				// Subtracting the orders yields a negative, zero or positive result, which is all
				// IComparer needs.
				rc = a.StartOrder - b.StartOrder;
			} else if (curOp == PICSortCriteria.StopOrder) {
				rc = a.StopOrder - b.StopOrder;
			} else if (curOp == PICSortCriteria.Status) {
				rc = (int)a.Status - (int)b.Status;
			}
			if (rc == 0 && index + 1 < this.list.Length) {
				rc = Compare(a, b, ++index);
			}
			return rc;
		}
		#endregion

		#region IComparer<ProcessInfo> Members

		public int Compare(ProcessInfo x, ProcessInfo y) {
			return Compare(x, y, 0);
		}

		#endregion
	}
}
