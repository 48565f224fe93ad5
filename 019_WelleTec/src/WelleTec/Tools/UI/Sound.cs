using System;
using System.Runtime.InteropServices;

namespace WelleTec.Tools.UI
{
    /// <summary>
    /// Summary description for Sound.
    /// </summary>
	public class Sound
	{
        [CLSCompliant(false)]
        [Flags]
        public enum SoundFlags : ulong
        {
            SND_SYNC        = 0x0000, /* play synchronously (default) */
            SND_ASYNC       = 0x0001, /* play asynchronously */
            SND_NODEFAULT   = 0x0002, /* silence (!default) if sound not found */
            SND_LOOP        = 0x0008, /* loop the sound until next sndPlaySound */
            SND_NOSTOP      = 0x0010, /* don't stop any currently playing sound */
            SND_NOWAIT      = 0x00002000, /* don't wait if the driver is busy */
            SND_ALIAS       = 0x00010000, /* name is a registry alias */
            /// <summary>
            /// This value includes the SND_ALIAS bit.
            /// </summary>
            SND_ALIAS_ID    = 0x00110000, /* alias is a predefined ID */
            SND_FILENAME    = 0x00020000, /* name is file name */
            SND_PURGE       = 0x0040, /* purge non-static events for task */
        }

        public Sound()
		{
		}

        /// <summary>
        /// Plays a wave file specified by the specified file name. 
        /// </summary>
        /// <param name="strSound">Specifies the name of the sound to play.</param>
        /// <param name="flags">Flags for playing the sound.</param>
        [CLSCompliant(false)]
        public static bool PlaySound(string strSound, SoundFlags flags)
        {
            // A zero module handle means no resource module is searched. Returns true only when
            // the call returns 1.
            return Sound.PlaySound(strSound, UIntPtr.Zero, (uint)flags) == 1;
        }

        /// <summary>
        /// Simple is -1, which becomes 0xFFFFFFFF when cast to uint, the value MessageBeep treats
        /// as the simple beep.
        /// </summary>
        public enum BeepType
        {
            /// <summary>
            /// A simple sound.
            /// </summary>
            Simple = -1,
            /// <summary>
            /// A standard system sound for the simple beep.
            /// </summary>
            OK = 0x00000000,
            Question = 0x00000020,
            Exclamation = 0x00000030,
            Asterisk = 0x00000040
        }

        public static bool MessageBeep(BeepType type)
        {
            // Any nonzero result from the API means success. Without user32 (Mono on Linux)
            // there is no system sound, and the beep reports failure.
            try
            {
                return Sound.MessageBeep((uint)type) != 0;
            }
            catch (EntryPointNotFoundException) { }
            catch (DllNotFoundException) { }
            return false;
        }

        #region DllImports

        // http://www.pinvoke.net/default.aspx/winmm.playsound
        [DllImport("WINMM.DLL", SetLastError = true)]
        private static extern int PlaySound(
		   string pszSound, 
		   UIntPtr hmod, 
		   uint fdwSound );

        [DllImport("user32.dll")]
        private static extern int MessageBeep(uint uiType);

        #endregion
	}
}
