/*
 * Declares an interface, tagged with a fixed GUID for COM interop, that defines how statistics are
 * defined, connected to a server, given integer, string or double values, pulsed and uploaded; it
 * holds no code, so implementers decide any call order.
 */
using System;
using System.Web;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using WelleTec.Tools;
using WelleTec.Api.Common;
using static WelleTec.Api.Common.RFApi32;
using static WelleTec.Api.Common.RFApi32Messages;
using WelleTec.Api.Remoting;

namespace WelleTec.Api.Client
{
    /// <summary>
    /// Interface code introduced to facilitate 64-bit operations without compilation issues.
    /// </summary>
	[Guid("52DD3C9D-1E3D-4514-A2BA-3DD81FB335CF")]
	public interface IStat
	{
		/// <summary>
		/// Each statistic is named by a string plus an indexers string, the same pair every setter
		/// below takes.
		/// </summary>
		void Setup(string strStatistic, string strDescription, int iLifeTimeSeconds,
			bool bRequiresAdmin, string strIndexers);
		void OpenConnection(string strServerName, string strUserID, string strPassword);
		void SetInt(string strStatistic, int iValue, string strIndexers);
		void SetString(string strStatistic, string strValue, string strIndexers);
		void SetDouble(string strStatistic, double dValue, string strIndexers);
		/// <summary>
		/// Like the lifetime passed to Setup, the next pulse interval is given in seconds.
		/// </summary>
		void Pulse(int iNextPulseSeconds, string strConfigurationInstance);
		void UploadValues();
	}
}
