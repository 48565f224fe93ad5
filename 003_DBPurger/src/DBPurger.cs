/*
 * Runs a database purge, or a preview of one, against a WelleTec server according to a
 * PurgeConfig, and writes progress to an optional TextBox. Purge opens one connection, then calls
 * the purge method for each selected PurgeTypes flag in a fixed order: faxes, deleted faxes,
 * billing codes, work requests, orphans. Each of those methods checks the PreviewOnly flag itself.
 * In preview mode they count or load rows instead of deleting them, and the loaded tables collect
 * in m_aPreviewTables, which callers read through PreviewTables.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using WelleTec.Tools;
using WelleTec.Tools.UI;
using WelleTec.Api.Common;
using WelleTec.Api.Client;
using static WelleTec.Api.Common.RFApi32;
using DocFilter = WelleTec.Api.Client.Documents.Filter;
using System.Windows.Forms;

namespace DBPurger
{
	public class DBPurger
	{
		#region Members, Constructor and Properties

		private PurgeConfig	m_pc;
		/// <summary>
		/// Holds tables loaded by preview runs; Purge never clears it, so previews from repeated
		/// calls accumulate until PreviewTables is assigned.
		/// </summary>
		private ArrayList		m_aPreviewTables = new ArrayList();

		/// <summary>
		/// Optional log target; when it is null, Log and ClearLog do nothing.
		/// </summary>
		TextBox m_tbOutput;

		public DBPurger(PurgeConfig pc)
		{
			PC = pc;
		}

		public PurgeConfig PC
		{
			get { return m_pc; }
			set { m_pc = value; }
		}

		public ApiBaseTable[] PreviewTables
		{
			get
			{
				// Returns a new typed array copy of the collected preview tables, or an empty
				// array when none have been collected.
				if (m_aPreviewTables.Count > 0)
					return (ApiBaseTable[])m_aPreviewTables.ToArray(typeof(ApiBaseTable));

				return new ApiBaseTable[0];
			}
			set
			{
				// Replaces rather than appends; a null value makes AddRange throw after the list
				// has already been cleared.
				m_aPreviewTables.Clear();
				m_aPreviewTables.AddRange(value);
			}
		}
		public TextBox	Output
		{
			get { return m_tbOutput; }
			set { m_tbOutput = value;}
		}

		/// <summary>
		/// Batch size passed to the server on each fax purge call.
		/// </summary>
		const int	PURGEMAX		= 100;
		const int	PREVIEWMAX		= 500;
		/// <summary>
		/// Character cap that ClearLog applies to the log box, 2 * 1024 * 1024 characters.
		/// </summary>
		const int	MAX_LOG_LENGTH	= 2097152;
		#endregion

		#region Interface

		protected void Log(string strMsg)
		{
			if (Output != null)
			{
				Output.AppendText(strMsg + Environment.NewLine);

                // Moving the caret to the end and refreshing keeps the newest line visible and
                // repainted at once during long purges.
                Output.SelectionStart = Output.TextLength;
				Output.SelectionLength = 0;
				Output.ScrollToCaret();
				Output.Refresh();
			}
		}

		public void ClearLog()
		{
			if (Output != null)
			{
				Output.Text = "";
				Output.MaxLength = MAX_LOG_LENGTH;
				Output.Refresh();
			}
		}

		public void Purge()
		{
			ClearLog();
			
			Server server;

			// A connection failure is rethrown as a plain Exception that carries the inner
			// exception's full text, so nothing is purged and the log has already been cleared.
			try
			{
				server = new Server(PC.CurCI);
				server.OpenConnection();
			}
			catch (Exception e)
			{
				throw new Exception("Failed to connect to WelleTec Server\n Error: " + e.ToString());
			}
			
			// Flags are tested independently, so any combination runs, always in this order;
			// PreviewOnly is not tested here but inside each purge method.
			if ((PC.PurgeTypes & PurgeTypes.Faxes) > 0)
				PurgeFaxes(server, false);
				
			if ((PC.PurgeTypes & PurgeTypes.DeletedFaxes) > 0)
				PurgeFaxes(server, true);

			if ((PC.PurgeTypes & PurgeTypes.BillingCodes) > 0)
				PurgeBillingCodes(server);

			if ((PC.PurgeTypes & PurgeTypes.WorkRequests) > 0)
				PurgeWorkRequests(server);

			if ((PC.PurgeTypes & PurgeTypes.Orphans) > 0)
				PurgeOrphans(server);
		}

		#endregion

		#region Implementation

		protected void PurgeFaxes(Server server, bool deletedFaxesOnly)
		{
			using (new TempCursor()) // displays an hourglass
			{
				DocFilter filter = new DocFilter();
				
				// Deleted-fax mode keeps only documents that have the delete flag set and uses the
				// deleted-faxes settings; otherwise flagged documents are excluded and the regular
				// fax settings apply.
				if (deletedFaxesOnly)
				{
					filter.AndFlags = FAXFLAG.F_FF_DELETE;
					filter.StartTime = PC.DeletedFaxesConfig.StartDate;
					filter.EndTime = PC.DeletedFaxesConfig.EndDate;
					filter.astrUserIDs = PC.DeletedFaxesConfig.Users;
				}
				else
				{
					filter.AndNotFlags = FAXFLAG.F_FF_DELETE;
					filter.StartTime = PC.FaxesConfig.StartDate;
					filter.EndTime = PC.FaxesConfig.EndDate;
					filter.astrUserIDs = PC.FaxesConfig.Users;
				}
			
				if ((PC.PurgeTypes & PurgeTypes.PreviewOnly) > 0)
				{
					filter.bJustCount = true;
					Log("---- Previewing a Document Purge, getting a count of records to purge... ----");
					int iTotalRecords = server.CountDocuments(filter);
					Log(String.Format("---- {0} Records will be purged----", iTotalRecords));
					Log("---- End Document Purge ----");
				}
				else
				{
					Log("---- Document Purge ----");
					Log("---- Counting Documents to be Purged ----");
					// The up-front count bounds the loop and the progress messages; bJustCount is
					// then switched off so the later calls purge.
					filter.bJustCount = true;
					int iTotalRecords = server.CountDocuments(filter);
					int iTotalDeleted = 0;
					int iRetVal = 0;
					filter.bJustCount = false;

					filter.iMaxRecords = PURGEMAX;
					// Each pass asks the server to purge at most PURGEMAX documents matching the
					// same filter. With 250 counted, the passes log 1 to 100, 101 to 200 and 201
					// to 250, then stop when the total is reached. A pass returning zero or less
					// also ends the loop. Because this is a do-while, one purge call is still made
					// when the count is 0.
					do
					{
						Log(String.Format("---- Purging {0} to {1} Records of {2} ----", iTotalDeleted + 1, Math.Min(iTotalDeleted + PURGEMAX, iTotalRecords), iTotalRecords));
						// Lets the window process pending messages between batches so the log and
						// cursor stay responsive.
						Application.DoEvents();

						iRetVal = server.PurgeDocuments(filter, false);
						if (iRetVal > 0)
							iTotalDeleted += iRetVal;
						// Clamps the running total so the final message never reports more than
						// the initial count.
						if (iTotalDeleted > iTotalRecords)
							iTotalDeleted = iTotalRecords;
					} while ((iRetVal > 0) && (iTotalDeleted < iTotalRecords));
					Log(String.Format("---- {0} Records purged----", iTotalDeleted));
					Log("---- End Document Purge ----");
				}
			}
		}

		protected void PurgeBillingCodes(Server server)
		{
			if ((PC.PurgeTypes & PurgeTypes.PreviewOnly) > 0)
			{
				Log("---- Previewing a Billing Code Purge ----");
				// Preview loads the matching billing codes themselves so the caller can show them;
				// TotalCount supplies the logged figure.
				BillingCodes list = server.LoadBillingCodes(PC.BillCodesConfig.BillCode1Filter, PC.BillCodesConfig.BillCode2Filter, PC.BillCodesConfig.DescriptionFilter, string.Empty, 0, 0, 0);
				m_aPreviewTables.Add(list);
				Log(String.Format("---- {0} Records will be purged----", list.TotalCount));
				Log("---- End Billing Code Purge ----");
			}
			else
			{
				Log("---- Billing Code Purge ----");
				int iTotalDeleted = server.DeleteBillingCodes(PC.BillCodesConfig.BillCode1Filter, PC.BillCodesConfig.BillCode2Filter, PC.BillCodesConfig.DescriptionFilter);
				Log(String.Format("---- {0} Records purged----", iTotalDeleted));
				Log("---- End Billing Code Purge ----");
			}
		}

		protected void PurgeWorkRequests(Server server)
		{
			if ((PC.PurgeTypes & PurgeTypes.PreviewOnly) > 0)
			{
				// Preview loads at most 4000 work requests; TotalCount still reports the full
				// number, and a note is logged when it exceeds what was loaded.
				int iMaxRecords = 4000;
				Log("---- Previewing a WorkRequest Purge ----");
				WorkRequests list = server.LoadWorkRequests(PC.BaseRequestType, string.Empty, 0, iMaxRecords, 0);
				m_aPreviewTables.Add(list);
				Log(String.Format("---- {0} Records will be purged----", list.TotalCount));
				if (list.TotalCount > iMaxRecords)
					Log(String.Format("---- Only the first {0} will be previewed ----", list.Count));
				Log("---- End WorkRequest Purge ----");
			}
			else
			{
				Log("---- WorkRequest Purge ----");
				// Deletes in one call, by base request type alone.
				int iTotalDeleted = server.DeleteWorkRequests(PC.BaseRequestType);
				Log(String.Format("---- {0} Records purged----", iTotalDeleted));
				Log("---- End WorkRequest Purge ----");
			}
		}

		protected void PurgeOrphans(Server server)
		{
			if ((PC.PurgeTypes & PurgeTypes.PreviewOnly) > 0)
			{
				int iTotal = 0;
				Log("---- Previewing an SQL Table Orphans Purge ----");
				// Each orphan table flag is checked on its own; with neither flag set, the preview
				// logs 0.
				if ((PC.OrphansConfig.PurgeTables & PurgeConfigOrphans.Tables.DocFiles) > 0)
				{
					DocFiles docList = server.LoadOrphanedDocFiles();
					m_aPreviewTables.Add(docList);
					iTotal += docList.TotalCount;
				}
				if ((PC.OrphansConfig.PurgeTables & PurgeConfigOrphans.Tables.Notes) > 0)
				{
					Notes noteList = server.LoadOrphanedNotes();
					m_aPreviewTables.Add(noteList);
					iTotal += noteList.TotalCount;
				}

				Log(String.Format("---- {0} Records would be purged----", iTotal));
				Log("---- End SQL Table Orphans Purge ----");
				Log("---- To purge orphaned images, use Orphan.exe ----");
			}
			else
			{
				Log("---- SQL Table Orphans Purge ----");
				int iTotal = 0;
				if ((PC.OrphansConfig.PurgeTables & PurgeConfigOrphans.Tables.DocFiles) > 0)
				{
					// The counts returned for both tables are summed into one logged total.
					iTotal += server.PurgeOrphanedDocFiles();
				}
				if ((PC.OrphansConfig.PurgeTables & PurgeConfigOrphans.Tables.Notes) > 0)
				{
					iTotal += server.PurgeOrphanedNotes();
				}
				
				Log(String.Format("---- {0} Records purged----", iTotal));
				Log("---- End SQL Table Orphans Purge ----");
				Log("---- To purge orphaned images, use Orphan.exe ----");
			}
		}

		#endregion
	}
}
