using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Runtime.InteropServices;

using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Registry;

namespace WelleTec.Install
{
	/// <summary>
	/// Manipulate Windows reserved ports registry.
	/// </summary>
	/// <remarks>
	/// Windows has the ability to reserve a port so no other application can use them.
	/// WelleTec should have its port reserved so no other application can take the port
	/// and cause WelleTec problems.
	/// </remarks>
	[ComVisible(false)]
	public static class ReservedPorts
	{
		private const string ReservedKey = @"\HKLM\SYSTEM\CurrentControlSet\Services\Tcpip\Parameters";
		private const string ReservedValue = "ReservedPorts";
		private static readonly PortRangeCollection welletecRanges;

		static ReservedPorts()
		{
			// Four ranges totalling seven ports; 10520-10522 alone covers three. GetStatus
			// compares its match count against the count of ranges, 4.
			welletecRanges = new PortRangeCollection()
			{
				new PortRange(10520, 10522),
				new PortRange(10062, 10062),
				new PortRange(34987, 34988),
				new PortRange(36363, 36363)
			};
		}
		#region Reserved Port Registry
		/// <summary>
		/// Retrieves ranges required by WelleTec.
		/// </summary>
		[ComVisible(false)]
		public static IEnumerable<PortRange> WelleTecRanges
		{
			get { return welletecRanges; }
		}

		/// <summary>
		/// Determines whether the ports required by WelleTec are reserved in Windows.
		/// </summary>
		[ComVisible(false)]
		public static ReservedPortsStatus GetStatus()
		{
			// Counts each WelleTec range that at least one Windows entry matches Exact or
			// FullyContained. The result is Reserved only when that total equals the number of
			// WelleTec ranges. Any exception yields Error instead of throwing.
			try
			{
				PortRangeCollection ports = GetWindowsReservedPorts();
				int foundMatch = 0;
				foreach (PortRange prs in welletecRanges)
				{
					foreach (PortRange pr1 in ports)
					{
						PortRangeComparison pc = pr1.Compare(prs);
						if (pc == PortRangeComparison.Exact || pc == PortRangeComparison.FullyContained)
						{
							foundMatch++;
							break;
						}
					}
				}
				if (foundMatch == welletecRanges.Count)
					return ReservedPortsStatus.Reserved;
				else
					return ReservedPortsStatus.NotReserved;
			}
			catch { return ReservedPortsStatus.Error; }
		}

		/// <summary>
		/// Reserves the Windows ports needed for WelleTec communications.
		/// </summary>
		[ComVisible(false)]
		public static void Reserve(EzTrace ezTrace)
		{
			PortRangeCollection actualRanges = GetWindowsReservedPorts();

			// Removing matching entries first keeps a repeated Reserve from writing duplicates;
			// entries belonging to other applications are kept.
			actualRanges.RemoveMatching(welletecRanges);
			actualRanges.AddRange(welletecRanges);
			SetWindowsReservedPorts(actualRanges);
		}

		/// <summary>
		/// Releases all WelleTec-owned ports.
		/// </summary>
		[ComVisible(false)]
		public static void Unreserve(EzTrace ezTrace)
		{
			// Only WelleTec ranges are removed; all other entries are written back unchanged.
			PortRangeCollection actualRanges = GetWindowsReservedPorts();
			actualRanges.RemoveMatching(welletecRanges);
			SetWindowsReservedPorts(actualRanges);
		}

		/// <summary>
		/// Overwrites the whole value with the given ranges in collection order; an empty
		/// collection writes an empty list.
		/// </summary>
		[ComVisible(false)]
		public static void SetWindowsReservedPorts(PortRangeCollection ranges)
		{
			// Convert the port list back to a string array.
			string[] registryEntry = new string[ranges.Count];
			int i = 0;
			foreach (PortRange r in ranges)
			{
				registryEntry[i++] = r.ToString();
			}

			RegistryUtil.SetValue(ReservedKey, ReservedValue, registryEntry);
		}

		[ComVisible(false)]
		public static PortRangeCollection GetWindowsReservedPorts()
		{
			PortRangeCollection list = new PortRangeCollection();

			// A missing value yields an empty collection rather than an error.
			if (RegistryUtil.Exists(ReservedKey, ReservedValue))
			{
				string[] registryEntries = RegistryUtil.GetValue(ReservedKey, ReservedValue, new string[] { });
				foreach (string rn in registryEntries)
				{
					PortRange range = new PortRange(rn);
					list.Add(range);
				}
			}

			return list;
		}
		#endregion Reserved Port Registry

	}
}
