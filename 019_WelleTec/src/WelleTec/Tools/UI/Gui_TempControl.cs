/*
 * Swaps the mouse cursor or a control's text for a temporary value and puts the saved value back
 * on Dispose, so both types are meant for a using block around a long operation. TempText can wrap
 * a TempCursor (a wait cursor by default) and disposes it after restoring its text.
 */
using System;
using System.Windows.Forms;

namespace WelleTec.Tools.UI
{
	/// <summary>
	/// Temporarily changes the mouse cursor to a specified cursor and 
	/// returns back to the original 
	/// </summary>
	public class TempCursor : IDisposable
	{
		private System.Windows.Forms.Cursor m_cursOrig;

		public TempCursor() : this(System.Windows.Forms.Cursors.WaitCursor)
		{
		}
		public TempCursor(System.Windows.Forms.Cursor cursTemp)
		{
			// The current cursor is captured before the swap so Dispose can restore it; Dispose
			// then clears it, so a second Dispose changes nothing.
			m_cursOrig =  System.Windows.Forms.Cursor.Current;
			System.Windows.Forms.Cursor.Current = cursTemp;
		}

		public void Dispose()
		{
			if (m_cursOrig != null)
			{
				System.Windows.Forms.Cursor.Current = m_cursOrig;
			}
			m_cursOrig = null;
		}

	}

	//*******************************************************************************
	/// <summary>
	/// Temporarily changes the text on the control.specified and 
	/// returns back to the original 
	/// </summary>
	public class TempText : IDisposable
	{
		private string m_strOrig;
		private Control m_control;
		private StatusBarPanel m_panel;
		private TempCursor m_tmpcursor;

		public TempText(string strTempText, Control control) : this(strTempText, control, Cursors.WaitCursor)
		{}


		public TempText(string strTempText, StatusBarPanel panel) : this(strTempText, panel, Cursors.WaitCursor)
		{}

		//---------------------------------------------------------------------
		public TempText(string strTempText, Control control, Cursor cursor)
		{
			m_strOrig = control.Text;
			m_control = control;
			if (cursor != null)
			{
				m_tmpcursor = new TempCursor(cursor);
			}
			SetText(strTempText);
		}
		public TempText(string strTempText, StatusBarPanel panel, Cursor cursor)
		{
			m_strOrig = panel.Text;
			// For a status bar panel the text goes on the panel, but its parent control is kept so
			// SetText can repaint it.
			m_control = panel.Parent;
			m_panel = panel;
			if (cursor != null)
			{
				m_tmpcursor = new TempCursor(cursor);
			}
			SetText(strTempText);
		}

		//---------------------------------------------------------------------
		public void SetText(string strText)
		{
			if (m_panel != null)
			{
				m_panel.Text = strText;
			}
			else
			{
				m_control.Text = strText;
			}
			// Update repaints the control at once, so the new text shows without waiting for the
			// message loop to handle paint messages.
			m_control.Update();
		}

		//---------------------------------------------------------------------
		public void Dispose()
		{
			// The text is restored once; m_strOrig is cleared afterwards so a repeated Dispose
			// leaves the text alone, and the inner TempCursor ignores a second Dispose too.
			if (m_strOrig != null)
			{
				SetText(m_strOrig);
			}
			m_strOrig = null;
			if (m_tmpcursor != null)
			{
				m_tmpcursor.Dispose();
			}
		}

	}
}
