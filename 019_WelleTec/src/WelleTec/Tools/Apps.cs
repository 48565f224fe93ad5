using System;
using System.Runtime.InteropServices;

namespace WelleTec.Tools
{
    /// <summary>
    /// Static helpers only; the private constructor blocks instances.
    /// </summary>
    public class Apps
    {

        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        private Apps()
        {
        }

        /// <summary> It determines if there is an existing instance of the application 
        /// having a main window with a given caption title. </summary>
        /// <param name="strWindowCaption">The window title caption to check.</param>
        /// <param name="bActivateIfFound">If True, the application found will be brought to the front.</param>
        /// <returns>True if there is an exisiting application with a main window having the given caption title</returns>
        public static bool IsExistingAppInstance(string strWindowCaption, bool bActivateIfFound)
        {
            bool returnValue = false;
            // A null class name makes FindWindow match on the caption alone; it must match the
            // whole title exactly.
            // Without user32 (Mono on Linux) no window can be looked up, so none is found.
            IntPtr ptr = IntPtr.Zero;
            try
            {
                ptr = FindWindow(null, strWindowCaption);
            }
            catch (EntryPointNotFoundException) { }
            catch (DllNotFoundException) { }


            // An existing app has been found
            if (ptr != IntPtr.Zero)
            {
                // Bringing the window forward is best effort; the result of SetForegroundWindow is
                // ignored.
                if (bActivateIfFound) // Activate this app
                    SetForegroundWindow(ptr);

                returnValue = true;
            }

            return returnValue;
        }
    }
}
