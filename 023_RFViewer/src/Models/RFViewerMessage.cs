/*
 * Fixed-layout struct for interop with the rf service, where Pack=1 removes all padding so the
 * field order and sizes must match the other side exactly.
 */
using System;
using System.Runtime.InteropServices;

namespace RFViewer.Models
{
	//
	// this is the structured data passed between the rf service
	// and the viewer
	//
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct RFViewerMessage
	{
		public Int32 nVersion;
		public Int32 iServer;		// RF segment
		public Int32 iFax;			// document ID
		/// <summary>
		/// SizeConst counts characters including the terminating null, so Command keeps at most 63
		/// characters and longer text is truncated.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string Command;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
		public string FileName;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
		public string EnhancedFileName;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
		public string OcrDataFile;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
		public string HistoryFile;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
		public string DocumentName;
		public Int32 PageIndex;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
		public string Parm1;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
		public string Parm2;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string DocTypeName;
		/// <summary>
		/// I1 marshals each bool as a single byte instead of the default four-byte BOOL.
		/// </summary>
		[MarshalAs(UnmanagedType.I1)]
		public bool HasCover;
		[MarshalAs(UnmanagedType.I1)]
		public bool IsReadOnly;
		[MarshalAs(UnmanagedType.I1)]
		public bool HasPdf;
	}
}
