using System;
using System.IO;
using System.ServiceProcess;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Storage;

namespace WelleTec.Tools.Service
{
	/// <summary>
	/// Result of a service process execution.
	/// </summary>
	[Serializable]
	public class ServiceResult
	{
		/// <summary>
		/// The error details
		/// </summary>
		/// <remarks>These are the simple explanations of the error</remarks>
		private string errorDetails = null;

		/// <summary>
		/// The error details
		/// </summary>
		/// <remarks>These are the simple explanations of the error</remarks>
		public string ErrorDetails
		{
			// Null unless the result file sets it.
			get { return errorDetails; }
			set { errorDetails = value; }
		}

		/// <summary>
		/// Gory details from a service error.
		/// </summary>
		private string errorGoryDetails = null;

		/// <summary>
		/// Gory details from a service error.
		/// </summary>
		public string ErrorGoryDetails
		{
			get { return errorGoryDetails; }
			set { errorGoryDetails = value; }
		}

		/// <summary>
		/// The service result for the exe
		/// </summary>
		private int exitCode = 0;

		/// <summary>
		/// The service result for the exe
		/// </summary>
		public int ExitCode
		{
			// Zero means success; GetServiceResult treats any other value as an error when asked
			// to throw.
			get { return exitCode; }
			set { exitCode = value; }
		}
	}

	/// <summary>
	/// Encapsulate the result file of a service execution.
	/// </summary>
	public class ServiceResultFile : IDisposable
	{
		/// <summary>
		/// The file name of the Service Result file
		/// </summary>
		private string resultFile;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="resultFile">Name of the Service Result file.</param>
		private ServiceResultFile(string resultFile)
		{
			this.resultFile = resultFile;
		}

		/// <summary>
		/// Create a temporarry Service Result file.
		/// </summary>
		/// <returns>Service Result file.</returns>
		public static ServiceResultFile CreateTempResultFile()
		{
			try
			{
				// Result files go under the common application data folder so the launched service
				// process can write to the same path as this process.
				string welleTecTempPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "WelleTec");
				if (!Directory.Exists(welleTecTempPath))
				{
					Directory.CreateDirectory(welleTecTempPath);
				}
				// Only a random name is chosen here; the file itself is not created, the launched
				// process is expected to write it.
				string tempResultFile = Path.Combine(welleTecTempPath, Path.GetRandomFileName());
				return new ServiceResultFile(tempResultFile);
			}
			catch (Exception e)
			{
				throw new Exception("Unable to create temporary file", e);
			}
		}

		/// <summary>
		/// The Service Result file name.
		/// </summary>
		public string FileName
		{
			get { return resultFile; }
		}

		/// <summary>
		/// Get a particular service result from a Service Result file.
		/// </summary>
		/// <param name="serviceResultType">The ServiceResult type to get.</param>
		/// <param name="throwServiceError">True to automatically throw an exception if the service result is an error.</param>
		/// <returns>Service result.</returns>
		public ServiceResult GetServiceResult(Type serviceResultType, bool throwServiceError)
		{
			ServiceResult result;
			try
			{
				// serviceResultType must be ServiceResult or a subclass, otherwise the cast fails
				// and is reported as an unreadable file.
				result = (ServiceResult) Serialization.XmlDeserialize(serviceResultType, FileName);
			}
			catch (Exception e)
			{
				throw new Exception(string.Format("Unable to read service result from \"{0}\"", FileName), e);
			}
			// A non-zero exit code becomes an exception carrying only the gory details, or a fixed
			// text when those are empty.
			if (throwServiceError && result.ExitCode != 0)
			{
				string message = result.ErrorGoryDetails;
				if (string.IsNullOrEmpty(message))
				{
					message = "No information was available for this error.";
				}
				throw new Exception(message);
			}
			return result;
		}

		/// <summary>
		/// Get a particular service result from a Service Result file.
		/// </summary>
		/// <typeparam name="Result">The ServiceResult type to get.</typeparam>
		/// <param name="throwServiceError">True to automatically throw an exception if the service result is an error.</param>
		/// <returns>Service result.</returns>
		public Result GetServiceResult<Result>(bool throwServiceError) where Result : ServiceResult
		{
			// The cast goes through object because the non-generic overload returns the base type.
			return (Result) (object) GetServiceResult(typeof (Result), throwServiceError);
		}

		#region IDisposable Members

		/// <summary>
		/// Deletes the result file.
		/// </summary>
		public void Dispose()
		{
			DeleteTempResultFile();
		}

		/// <summary>
		/// Clean up the result file
		/// </summary>
		public void DeleteTempResultFile()
		{
			if (resultFile != null)
			{
				try
				{
					// Delete failures are swallowed so disposal never throws.
					if (File.Exists(resultFile))
					{
						File.Delete(resultFile);
					}
				}
				catch
				{
					DoNothing();
				}
				// Clearing the name makes repeated Dispose calls do nothing and leaves FileName
				// null afterwards.
				resultFile = null;
			}
		}

		/// <summary>
		/// Appease FlexeLint.
		/// </summary>
		private static void DoNothing()
		{
		}
		#endregion
	}

}
