using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Fax.WinForms
{
  public static class FormCapturer
  {
    [DllImport("gdi32.dll")]
    private static extern bool BitBlt(IntPtr hdc,
       int nXDest,
       int nYDest,
       int nWidth,
       int nHeight,
       IntPtr hdcSrc,
       int nXSrc,
       int nYSrc,
       uint dwRop);
    public static Image GetFormImage(Form form)
    {
      //Create a graphics object and a bitmap the 
      // same size as the form.
      Graphics formGraphics = form.CreateGraphics();
      // Passing the form's Graphics gives the bitmap the screen's resolution.
      Bitmap FormImage = new Bitmap(form.Size.Width, form.Size.Height,
            formGraphics);
      Graphics gFormImage = Graphics.FromImage(FormImage);

      //Get the device context of both graphics objects.
      IntPtr dc1 = formGraphics.GetHdc();
      IntPtr dc2 = gFormImage.GetHdc();

      try
      {
        //Compute the width difference between the outside 
        //and inside of the form (the width of the borders).
        int dx = form.Width - form.ClientRectangle.Width;
        int dy = form.Height - form.ClientRectangle.Height;
        // Side borders are taken as equal, so each is half of dx; top is what remains of dy, title
        // bar included. E.g. dx=16, dy=39 gives left=8, top=31.
        int left = dx / 2;
        int top = dy - left;

        //Do a bitblit operation of the form and bitmap.
        BitBlt(dc2, 0, 0, form.ClientRectangle.Width + dx,
          form.ClientRectangle.Height + dy, dc1, -left, -top, 0x00CC0020);
        // Both device contexts are released before the bitmap reaches the caller.
        return FormImage;
      }
      finally
      {
        //Release the device contexts.
        formGraphics.ReleaseHdc(dc1);
        gFormImage.ReleaseHdc(dc2);
      }
    }
  }
}
