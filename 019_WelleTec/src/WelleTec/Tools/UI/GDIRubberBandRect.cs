/*
 * Draws a one-pixel rectangle outline through GDI in not-XOR mode. It sets up the device context,
 * draws, and restores every setting it changed before releasing the handle.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace WelleTec.Tools.UI
{
	/// <summary>
	/// Draws a selection rectangle in XOR mode through GDI, so drawing the same rectangle a second
	/// time erases it.
	/// </summary>
	public class GDIRubberBandRect
	{
		private const int R2_NOTXORPEN = 10;
		private const int NULL_BRUSH = 5;

		public PenStyles PenStyle { get; set; }

		public void DrawXORRectangle(Graphics graphics, int x1, int y1, int x2, int y2)
		{
			IntPtr hdc = graphics.GetHdc();
			try
			{
				IntPtr pen = CreatePen((int)PenStyle, 1, 0);
				// With a pen of colour 0, this mode turns each pixel D into NOT D. Drawing the
				// same rectangle again turns it back, which erases it.
				int oldRop = SetROP2(hdc, R2_NOTXORPEN);
				IntPtr oldPen = SelectObject(hdc, pen);
				// The stock hollow brush leaves the inside of the rectangle unpainted, so only the
				// outline is inverted.
				IntPtr oldBrush = SelectObject(hdc, GetStockObject(NULL_BRUSH));
				Rectangle(hdc, x1, y1, x2, y2);
				SelectObject(hdc, oldBrush);
				SelectObject(hdc, oldPen);
				SetROP2(hdc, oldRop);
				// The pen is deleted only after the old pen is selected back, because a pen still
				// selected into a device context must not be deleted.
				DeleteObject(pen);
			}
			finally
			{
				// The Graphics object can't be used until the handle is released, so the release
				// sits in finally.
				graphics.ReleaseHdc(hdc);
			}
		}

		[DllImport("gdi32.dll")] private static extern IntPtr CreatePen(int style, int width, int color);
		[DllImport("gdi32.dll")] private static extern int SetROP2(IntPtr hdc, int mode);
		[DllImport("gdi32.dll")] private static extern IntPtr SelectObject(IntPtr hdc, IntPtr obj);
		[DllImport("gdi32.dll")] private static extern IntPtr GetStockObject(int index);
		[DllImport("gdi32.dll")] private static extern bool Rectangle(IntPtr hdc, int left, int top, int right, int bottom);
		[DllImport("gdi32.dll")] private static extern bool DeleteObject(IntPtr obj);
	}
}
