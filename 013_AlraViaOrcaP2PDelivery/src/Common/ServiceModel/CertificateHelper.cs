/*
 * Turns certificate sources into X509Certificate2 objects, each loaded into the machine key set.
 * The sources are a "name|password" string resolved to a server path, a resource embedded in a
 * given type's assembly, or a raw byte blob. For the embedded case, GetEmbeddedStream feeds
 * ReadBytes before the certificate is built. CreateClientCertificate runs two external tools in
 * turn: the first produces a .cer/.pvk pair and the second combines them into a .pfx beside them,
 * whose path is returned.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;

namespace AlraVia.Orca.P2PDelivery.Common.ServiceModel
{
	/// <summary>
	/// This class includes methods that do operations related to Certificates
	/// </summary>
	public static class CertificateHelper
	{
		/// <summary>
		/// Load Certificate from path Specified.
		/// </summary>
		/// <param name="file">Server path relative to exe folder where the service is executed from. Format: Name|Pwd (No pwd is required for self-signed)</param>
		public static X509Certificate2 LoadFromFile(string file)
		{
			if (String.IsNullOrEmpty(file))
				return null;

			// Only the outer string is trimmed here. The name part is trimmed again below but the
			// password is kept as written, so "a.pfx | pw" gives name "a.pfx" and password " pw".
			file = file.Trim();
			var fileInfo = file.Split('|');
			if (fileInfo.Length > 2)
				throw new ArgumentException("Certificate file name format not valid, but be in the format 'file|password'");

			string path = PathHelper.LocateServerPath(fileInfo[0].Trim());
			var password = string.Empty;
			// With no '|' in the input the password stays empty.
			if (fileInfo.Length == 2)
				password = fileInfo[1];

			return new X509Certificate2(path, password, X509KeyStorageFlags.MachineKeySet);
		}

		/// <summary>
		/// Loads Certificate from embedded cert file
		/// </summary>
		public static X509Certificate2 LoadFromEmbeddedFile(Type serviceType, string embeddedFilePath, string password)
		{
			if (string.IsNullOrWhiteSpace(embeddedFilePath))
				return null;

			if (serviceType == null)
				return null;

			var stream = GetEmbeddedStream(serviceType, embeddedFilePath);
			var bytes = ReadBytes(stream);

			return new X509Certificate2(bytes, password, X509KeyStorageFlags.MachineKeySet);
		}

		public static byte[] ReadBytes(Stream input)
		{
			var buffer = new byte[16*1024];
			using (var ms = new MemoryStream())
			{
				int read;
				// Copies in 16 KB chunks until Read returns 0, so a stream of unknown length is
				// read to its end.
				while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
				{
					ms.Write(buffer, 0, read);
				}

				return ms.ToArray();
			}
		}

		public static Stream GetEmbeddedStream(Type type, string embeddedFilePath)
		{
			var assembly = type.Assembly;
			return assembly.GetManifestResourceStream(embeddedFilePath);
		}

		/// <summary>
		/// Convert certificate blob into X509 certificate
		/// </summary>
		/// <param name="certBlob">certificate blob</param>
		/// <param name="certPassword">certificate password</param>
		/// <returns>X509 certificate</returns>
		public static X509Certificate2 GetCertificate(byte[] certBlob, string certPassword)
		{
			if (certBlob == null)
				return null;
			if (certBlob.Length == 0)
				return null;

			X509Certificate2Collection x509Certs = new X509Certificate2Collection();

			x509Certs.Import(certBlob, certPassword, X509KeyStorageFlags.MachineKeySet);

			// A blob holding several certificates yields only the first one in import order.
			return x509Certs[0];
		}

		[System.Security.Permissions.EnvironmentPermission(System.Security.Permissions.SecurityAction.LinkDemand, Unrestricted=true)]
		public static string CreateClientCertificate(string clientName, string destinationDir)
		{
			var certPath = Path.Combine(destinationDir, clientName);

			// Quotes are stripped from the client name so it cannot close the quoted CN value. The
			// validity runs from today to two years later, written as MM/dd/yyyy with the
			// invariant culture so the text does not depend on the current culture.
			var args =
				string.Format(
					"-r -pe -n \"CN={0}\" -b {2} -e {3} -sky exchange \"{1}.cer\" -sv \"{1}.pvk\"",
					clientName.Replace("\"", string.Empty), certPath,
					DateTime.Today.ToString("MM'/'dd'/'yyyy", System.Globalization.CultureInfo.InvariantCulture), DateTime.Today.AddYears(2).ToString("MM'/'dd'/'yyyy", System.Globalization.CultureInfo.InvariantCulture));

			var startInfo = new System.Diagnostics.ProcessStartInfo("makecert.exe", args);
			var process = System.Diagnostics.Process.Start(startInfo);
			// Waiting for this process to exit is needed because the next step reads the .cer and
			// .pvk files it writes.
			using (process)
				process.WaitForExit();
			
			args = string.Format("-pvk \"{0}.pvk\" -spc \"{0}.cer\" -pfx \"{0}.pfx\"", certPath);
			startInfo = new System.Diagnostics.ProcessStartInfo("pvk2pfx.exe", args);
			process = System.Diagnostics.Process.Start(startInfo);
			using (process)
				process.WaitForExit();

			return string.Format("{0}.pfx", certPath);
		}
	}
}
