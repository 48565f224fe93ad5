/*
 * Appends text to a rich text box without disturbing what the user is looking at. Redraw is
 * suspended through WM_SETREDRAW, the selection, color and scroll position are saved, and the text
 * is inserted at the end. Afterwards the view either follows the new end or the saved selection
 * and scroll are restored. WndProc watches left clicks in the nonclient area, which includes the
 * scroll bars, so an append does not jump to the bottom while the user is dragging a scroll bar.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
	
namespace WelleTec.Tools.UI
{
	/// <summary>
	/// Richtext box with extended functionality to allow smooth appending of text 
	/// which will not scroll the text backward when cursor is positioned elsewhere.
	/// </summary>
	public class RichTextBoxPlus : System.Windows.Forms.RichTextBox
	{
		private bool bNCDown = false;
		private const uint EM_LINESCROLL = 0x00B6;
		private const uint EM_GETFIRSTVISIBLELINE = 0x00CE;
		private const uint EM_GETLINECOUNT = 0x00BA;
		private const uint WM_SETREDRAW = 0x000B;
        private const uint WM_NCLBUTTONDOWN = 0x00A1; //161
		private const uint WM_NCLBUTTONUP = 0x00A2; // 162

		private int iSavedFirstLine, iSavedSelectionLength, iSavedSelectionStart;
		/// <summary>
		/// This is true when the caret sat at the end before the append; it decides whether
		/// EndAppend follows the new text or restores the old view.
		/// </summary>
		private bool bSavedWasAtEnd;
		private Color colorSaved;

		//---------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		private static extern int SendMessage(IntPtr hWnd, uint Msg, uint wParam, uint lparam); 

		//---------------------------------------------------------------------
		public RichTextBoxPlus()
		{
		}
		
		//---------------------------------------------------------------------
		public void AppendTextSmooth(string strNew)
		{
			if (BeginAppend())
			{
				SelectionStart = Text.Length;        
				// The new text takes the color that was selected before the append.
				SelectionColor = colorSaved;
				SelectedText = strNew;
				EndAppend();            
			}
		}

		//---------------------------------------------------------------------
		private bool BeginAppend()
		{
			bool bSuccess = false;
        
			if (Handle != IntPtr.Zero) 
			{
				SendMessage(Handle, WM_SETREDRAW, 0, 0);                    
				colorSaved = SelectionColor;
				iSavedFirstLine = FirstVisibleLine;
				iSavedSelectionLength = SelectionLength;
				iSavedSelectionStart = SelectionStart;
				bSavedWasAtEnd = (iSavedSelectionStart == Text.Length);            

				bSuccess = true;
			}

			return bSuccess;
		}

		//---------------------------------------------------------------------
		private void EndAppend()
		{        
			if (Handle != IntPtr.Zero)
			{
				if (bSavedWasAtEnd)
				{
					Select(Text.Length, 0);
					// If the user is holding a scroll bar, the old first line is kept so the view
					// does not jump under the mouse; otherwise the setter clamps Int32.MaxValue so
					// the box scrolls to the bottom.
					if (IsNCCapture())
					{
						FirstVisibleLine = iSavedFirstLine;
					}
					else
					{
						FirstVisibleLine = Int32.MaxValue;
					}
				}
				else
				{
					Select(iSavedSelectionStart, iSavedSelectionLength);
					FirstVisibleLine = iSavedFirstLine;
				}

				SendMessage(Handle, WM_SETREDRAW, 1, 0);
				Refresh();
			}
		}

		//---------------------------------------------------------------------
		public int FirstVisibleLine
		{
			get 
			{
				if (Handle == IntPtr.Zero)
					return 0;
				return (SendMessage(Handle, EM_GETFIRSTVISIBLELINE, 0, 0));
			}
			set 
			{
				if (Handle != IntPtr.Zero)
				{
					// Example: a Height of 368 and a 13-pixel font give 28 lines per page; with
					// 100 lines MaxFirstLine is 72, and any larger value becomes 73. EM_LINESCROLL
					// scrolls by a relative amount, hence the subtraction of the current first
					// line.
					int LinesPerPage = Height / Font.Height;
					int FirstLine = FirstVisibleLine;
					int LineCount = SendMessage(Handle, EM_GETLINECOUNT, 0, 0);
					int MaxFirstLine = LineCount - LinesPerPage;
					if (MaxFirstLine < 0) MaxFirstLine = 0;
					if (value < 0) value = 0;
					if (value > MaxFirstLine) value = MaxFirstLine + 1;
					SendMessage(Handle, EM_LINESCROLL, 0, (uint) (value - FirstLine));
				}
			}
		}

		//---------------------------------------------------------------------
		public bool IsNCCapture()
		{
			// Both conditions must hold: WndProc has seen a nonclient button press, and the
			// control still holds mouse capture.
			return bNCDown && this.Capture;
		}

		//---------------------------------------------------------------------
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_NCLBUTTONDOWN)
			{
				bNCDown = true;
			}
			if (m.Msg == WM_NCLBUTTONUP)
			{
				bNCDown = false;
			}
			base.WndProc (ref m);
		}
	}

}
