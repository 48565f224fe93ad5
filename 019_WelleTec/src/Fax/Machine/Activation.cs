#region Usings

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Fax.Localization;

#endregion

namespace Fax.Machine
    {
    /// <summary> Controls and provides access to Windows activation. </summary>
    public class Activation
        {
            /// <summary> The generic key used for trial version activation.</summary>
            private static readonly Guid GenericKey = new Guid("55c92734-d682-4d71-983e-d6ec3f16059f");

            /// <summary>
            /// Starts the licensing process and waits for it to terminate. 
            /// </summary>
            /// <param name="timeout">   The timeout to wait before terminating the licensing process.  </param>
            public static void Activate(TimeSpan timeout)
            {
                // Runs the activation script through cscript and returns without waiting for its
                // output.
                Process process = Process.Start("cscript", "\"" + Path.Combine(Environment.SystemDirectory, "slmgr.vbs") + "\" /ato");

                // Process.Start returns null only when no new process was started.
                if (process == null)
                {
                    throw new Exception(new LocalizedString(typeof(Activation), "NotNewProcess", "Did not start new process."));
                }

                // TotalMilliseconds is cast to int, so the timeout must stay below int.MaxValue
                // milliseconds (about 24.8 days); e.g. two minutes becomes 120000. A timeout of -1
                // ms waits without limit.
                if (process.WaitForExit((int)timeout.TotalMilliseconds))
                {
                    // Exit code zero returns normally; any other exit code after a completed run
                    // becomes an exception.
                    if (process.ExitCode != 0)
                    {
                        // windows 7 ip error
                        if (process.ExitCode == -2147012889)
                        {
                            // This one exit code gets its own localized message, and all other
                            // non-zero codes go through Win32Exception.
                            throw new Exception(new LocalizedString(typeof(Activation), "CannotResolveIP", "Cannot resolve IP address. Check Internet connection."));
                        }

                        // Win32Exception takes its message from the system error text for the exit
                        // code.
                        throw new Win32Exception(process.ExitCode);
                    }
                }
                else
                {
                    // A timeout does not throw: the script is killed and the method returns as if
                    // the run had finished.
                    try
                    {
                        // Kill can throw if the process exits between the wait and this call, so
                        // any failure here is ignored.
                        process.Kill();
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            /// <summary> Returns if the windows operating system is genuine. </summary>
            /// <returns> True if licensed, false if not. </returns>
            public static bool IsGenuine()
            {
                // Copied to a local because a static readonly field cannot be passed by ref.
                Guid appid = GenericKey;
                // Seeded with a value other than IS_GENUINE, so if the call leaves the state
                // untouched the result is false.
                SL_GENUINE_STATE state = SL_GENUINE_STATE.SL_GEN_STATE_LAST;
                // Failure HRESULTs become exceptions rather than a false result. IntPtr.Zero
                // passes no UI options.
                Marshal.ThrowExceptionForHR(
                    SLIsGenuineLocal(
                        ref appid, 
                        ref state,
                        IntPtr.Zero));
                // Only IS_GENUINE counts; invalid, tampered and any other state all return false.
                return state == SL_GENUINE_STATE.SL_GEN_STATE_IS_GENUINE;
            }

            #region Nested type: ErrorCodes

            /// <summary> Values that represent error codes. </summary> 
            private enum ErrorCodes
            {
                /// <summary> An enum constant representing the publishing license not installed error. </summary>
                SL_E_PUBLISHING_LICENSE_NOT_INSTALLED = -1073418217,

                /// <summary> An enum constant representing the sl e pkey not installed option. </summary>
                SL_E_PKEY_NOT_INSTALLED = -1073418220,

                /// <summary> An enum constant representing the product sku not installed error. </summary>
                SL_E_PRODUCT_SKU_NOT_INSTALLED = -1073418219
            }

            #endregion

            #region Nested type: SL_GENUINE_STATE

            /// <summary> Values that represent license authenticity. </summary>
            private enum SL_GENUINE_STATE
            {
                /// <summary> An enum constant representing the operating system is genuine. </summary>
                SL_GEN_STATE_IS_GENUINE, 

                /// <summary> An enum constant representing the invalid license option. </summary>
                SL_GEN_STATE_INVALID_LICENSE, 

                /// <summary> An enum constant representing the tampered option. </summary>
                SL_GEN_STATE_TAMPERED, 

                /// <summary> An enum constant representing the last operating system is genuine option. </summary>
                SL_GEN_STATE_LAST
            }
            #endregion

            #region DLL Functions

            /// <summary> Opens a handle to the software licensing service. </summary>
            /// <param name="phSLC">   [out] handle to sl c. </param>
            /// <returns>   The result code. </returns>
            [DllImport("slc.dll", EntryPoint = "SLOpen")]
            private static extern int SLOpen(out IntPtr phSLC);

            /// <summary>   Closes a handle to the software licensing service. </summary>
            /// <param name="hSLC">   The h slc. </param>
            /// <returns>   The result code. </returns>
            [DllImport("slc.dll", EntryPoint = "SLClose")]
            private static extern int SLClose(IntPtr hSLC);

            /// <summary>   Determines if windows is activated (licensed). </summary>
            /// <param name="pAppId">       [in] , non-null, If non-null, identifier for the application. </param>
            /// <param name="pGenuineState">[in,out] (non-null) gets the licensed state. </param>
            /// <param name="pUIOptions">   [in] , non-null, If non-null, shows the user interface. </param>
            /// <returns>   The result code. </returns>
            [DllImport("slwga.dll", EntryPoint = "SLIsGenuineLocal")]
            private static extern int SLIsGenuineLocal(ref Guid pAppId, [In][Out] ref SL_GENUINE_STATE pGenuineState, IntPtr pUIOptions);

            /// <summary>   Request license activation using a specific activation interface. </summary>
            /// <param name="hSLC">                 [in] , non-null, handle to sl c. </param>
            /// <param name="pProductSkuId">        [in] , non-null, identifier for the product sku. </param>
            /// <param name="cbAppSpecificData">    [in] , non-null, information describing the application
            /// specific. </param>
            /// <param name="pvAppSpecificData">    [in] , non-null, The application specific. </param>
            /// <param name="pActivationInfo">      [in] , non-null, information describing the activation. </param>
            /// <param name="pwszProxyServer">      [in] , If non-null, the proxy server. </param>
            /// <param name="wProxyPort">           [in] , if non-null, the proxy port. </param>
            /// <returns>   The result code. </returns>
            [DllImport("slcext.dll", EntryPoint = "SLActivateProduct")]
            private static extern int SLActivateProduct(IntPtr hSLC, ref Guid pProductSkuId, uint cbAppSpecificData, IntPtr pvAppSpecificData, IntPtr pActivationInfo, string pwszProxyServer, ushort wProxyPort);

            /// <summary>   Installs the product key. </summary>
            /// <param name="hSLC">         [in] , non-null, The handle to sl c. </param>
            /// <param name="pProductSkuId">[in] , non-null, The product sku identifier. </param>
            /// <param name="pProductKeyId">[in] , non-null, Identifier for the product key. </param>
            /// <returns>   The result code. </returns>
            [DllImport("slc.dll", CharSet = CharSet.Unicode, EntryPoint = "SLSetCurrentProductKey")]
            private static extern int SLSetCurrentProductKey(IntPtr hSLC, ref Guid pProductSkuId, ref Guid pProductKeyId);

            /// <summary>   Install a proof of purchase. </summary>
            /// <param name="hSLC">                 [in] , non-null, The handle to sl c. </param>
            /// <param name="pwszPKeyAlgorithm">    [in] , non-null, The algorithm to use to install the PKey. </param>
            /// <param name="pwszPKeyString">       [in] , non-null, The PKey String. </param>
            /// <param name="cbPKeySpecificData">   [in] , non-null, Information describing the PKey specific. </param>
            /// <param name="pbPKeySpecificData">   [in] , non-null, The PKey specific. </param>
            /// <param name="pPKeyId">              [out] , The PKey ID to get back. </param>
            /// <returns>   The result code. </returns>
            [DllImport("slc.dll", CharSet = CharSet.Unicode, EntryPoint = "SLInstallProofOfPurchase")]
            private static extern int SLInstallProofOfPurchase(IntPtr hSLC, string pwszPKeyAlgorithm, string pwszPKeyString, uint cbPKeySpecificData, IntPtr pbPKeySpecificData, out Guid pPKeyId);

            #endregion
        }
    }
