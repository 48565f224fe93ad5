using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Lorvidex.Solo.Licensing;
using Lorvidex.Solo.Licensing.Properties;

namespace Lorvidex.Solo.Licensing
{
    /// <summary>
    /// This class loads notification assemblies from a folder and calls their license-changed
    /// methods, either on detached threads or one at a time.
    /// </summary>
    [ComVisible(false)]
    public sealed class Notifications
    {
        /// <summary>
        /// This is a file-name search pattern, so any file starting with this prefix is tried.
        /// Files that are not assemblies are skipped when loading.
        /// </summary>
        private const string NotificationAssemblyFilter =
            "Lorvidex.Licensing.Notifications.*";

        private const string OnLicenseChangedSynchronousMethod =
            "OnLicenseChangedSynchronous";

        private const string OnLicenseChangedAsynchronousMethod =
            "OnLicenseChangedAsynchronous";

        /// <summary>
        /// This location under CommonProgramFiles is used only when the working directory has no
        /// Notifications folder.
        /// </summary>
        private const string NotificationFolder = "Lorvidex\\Notifications";

        private const string LocalNotificationFolder = "Notifications";

        /// <summary>
        /// Both lists are rebuilt on every NotifyTargets call, so targets from earlier calls are
        /// never reused.
        /// </summary>
        private List<NotificationTarget> mAsynchronousTargets;

        private List<NotificationTarget> mSynchronousTargets;

        /// <summary>
        /// Notifies all targets found in the notification folder
        /// </summary>
        /// 
        /// <remarks>
        /// There are two methods - one will be dynamically invoked in its own
        /// thread, and the other will be dynamically invoked synchronously which
        /// means the thread will be created and then joined to the current
        /// thread
        /// </remarks>
        /// 
        /// <exception cref="LicensingException">
        /// A general exception that encapsulates multiple types of runtime
        /// errors
        /// </exception>
        [ComVisible(false)]
        public void NotifyTargets(string productName)
        {
            try
            {
                // Create the target lists
                mAsynchronousTargets = new List<NotificationTarget>();
                mSynchronousTargets = new List<NotificationTarget>();

                // Ensure the notifications directory exists at this point
                string notificationFolder = Path.Combine(
                    Directory.GetCurrentDirectory(),
                    LocalNotificationFolder);
                // A folder under the current working directory takes precedence. If neither folder
                // exists, the method returns silently.
                if (!Directory.Exists(notificationFolder))
                {
                    notificationFolder = Path.Combine(
                        Environment.GetFolderPath(
                            Environment.SpecialFolder.CommonProgramFiles),
                        NotificationFolder);
                    if (!Directory.Exists(notificationFolder))
                    {
                        return;
                    }
                }

                // Look for all matching files in the target directory and
                // attempt to load them dynamically - each file in the directory
                // must be a .Net assembly
                string[] mcaNotificationModules = Directory.GetFiles(
                    notificationFolder, NotificationAssemblyFilter,
                    SearchOption.TopDirectoryOnly);
                if (mcaNotificationModules.Length <= 0)
                {
                    return;
                }

                // For each Assembly, check that it contains the methods which we
                // are looking for.  If it doesn't contain them we don't want it
                // in the list.
                foreach (var mcaNotificationModule in mcaNotificationModules)
                {
                    Assembly notificationAssembly;
                    try
                    {
                        // Files failing with the four exceptions below are skipped. Any other load
                        // failure aborts the whole notification. Loaded assemblies stay loaded in
                        // the process.
                        notificationAssembly = Assembly.LoadFile(
                            mcaNotificationModule);
                    }
                    catch (ArgumentNullException)
                    {
                        continue;
                    }
                    catch (FileLoadException)
                    {
                        continue;
                    }
                    catch (FileNotFoundException)
                    {
                        continue;
                    }
                    catch (BadImageFormatException)
                    {
                        continue;
                    }

                    // If any type fails to load, GetTypes throws, and the outer catch stops all
                    // notification.
                    var notificationAssemblyTypes =
                        notificationAssembly.GetTypes();
                    if (notificationAssemblyTypes.Length > 0)
                    {
                        foreach (var type in notificationAssemblyTypes)
                        {
                            // A public static or instance method taking exactly one string is
                            // matched. A type providing both methods lands in both lists.
                            var asynchronousMethodInfo =
                                type.GetMethod(
                                    OnLicenseChangedAsynchronousMethod,
                                    new[] { typeof(string) });
                            if (asynchronousMethodInfo != null)
                            {
                                mAsynchronousTargets.Add(
                                    new NotificationTarget(
                                        productName,
                                        OnLicenseChangedAsynchronousMethod,
                                        asynchronousMethodInfo.IsStatic,
                                        type));
                            }

                            var synchronousMethodInfo =
                                type.GetMethod(
                                    OnLicenseChangedSynchronousMethod,
                                    new[] { typeof(string) });
                            if (synchronousMethodInfo != null)
                            {
                                mSynchronousTargets.Add(
                                    new NotificationTarget(
                                        productName,
                                        OnLicenseChangedSynchronousMethod,
                                        synchronousMethodInfo.IsStatic,
                                        type));
                            }
                        }
                    }
                }

                // Now begin invoking processes in new threads
                if (mAsynchronousTargets.Count > 0)
                {
                    // These threads are never joined, and exceptions thrown on them do not reach
                    // this method's catch.
                    foreach (NotificationTarget target in
                        mAsynchronousTargets)
                    {
                        Thread invocationThread = new Thread(
                            InvokeOnLicenseChanged);
                        invocationThread.Start(target);
                    }
                }

                // Asynchronous targets may still be running while the synchronous ones execute.
                if (mSynchronousTargets.Count <= 0)
                {
                    return;
                }

                // Each synchronous target gets its own thread but is joined before the next
                // starts, so they run one at a time in discovery order.
                foreach (var target in mSynchronousTargets)
                {
                    var invocationThread = new Thread(
                        InvokeOnLicenseChanged);
                    invocationThread.Start(target);
                    invocationThread.Join();
                }
            }
            catch (Exception exception)
            {
                throw new LicensingException(
                    Resources.EXCEPTION_NOTIFICATION_ERROR,
                    exception);
            }
        }

        /// <summary>
        /// This method executes method invocation and is intended for use with
        /// all threaded invocations
        /// </summary>
        /// 
        /// <param name="data">
        /// The object of which the notification subsystem is comprised.  This
        /// object is of type <see cref="NotificationTarget"/>.
        /// </param>
        /// 
        /// <exception cref="LicensingException">
        /// A general exception that encapsulates multiple types of runtime
        /// errors
        /// </exception>
        [SuppressMessage("Microsoft.Design",
                         "CA1031:DoNotCatchGeneralExceptionTypes",
                         Justification =
                             "The exception is tracked for debugging and supportability details")]
        private static void InvokeOnLicenseChanged(object data)
        {
            try
            {
                // Anything other than a NotificationTarget is ignored.
                var target = data as NotificationTarget;
                if (data == null || target == null)
                {
                    return;
                }

                if (target.IsStatic)
                {
                    target.Target.InvokeMember(
                        target.MethodName,
                        BindingFlags.InvokeMethod,
                        null, null, new Object[] {target.ProductName},
                        null);
                }
                else
                {
                    // Create an instance of the object and execute the method
                    object instance =
                        Activator.CreateInstance(target.Target);
                    // A new instance is created for every notification, which requires a public
                    // parameterless constructor.
                    target.Target.InvokeMember(
                        target.MethodName,
                        BindingFlags.InvokeMethod,
                        null, instance, new Object[] {target.ProductName},
                        null);
                }
            }
            catch (Exception exception)
            {
                // This is thrown on the worker thread, so it never reaches the caller of
                // NotifyTargets.
                throw new LicensingException(
                    Resources.EXCEPTION_NOTIFICATION_TARGET_INVOKE_ERROR,
                    exception);
            }
        }
    }
}
