using System.IO;
using System.Text;
using System.Net;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace WelleTec.Tools.Xml
{
	public class XsltHelper
	{
		public static void Transform(string inputFile, string transformFile, string outputFile)
		{
			using (FileStream streamInput = new FileStream(inputFile, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				using (FileStream streamTransformer = new FileStream(transformFile, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					// FileMode.Create truncates an existing output file before the transform runs.
					using (FileStream streamOutput = new FileStream(outputFile, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
					{
						Transform(streamInput, streamTransformer, streamOutput);
						streamOutput.Close();
					}
					streamTransformer.Close();
				}
				streamInput.Close();
			}
		}
		
		public static string Transform(string input, string transform)
		{
			string result = "";

			// Encoding.Default is the system ANSI code page, so characters outside it are lost in
			// the input and the stylesheet.
			using (MemoryStream streamInput = new MemoryStream(Encoding.Default.GetBytes(input)))
			{
				// Reset the stream position.
				streamInput.Position = 0;

				using (MemoryStream streamTransformer = new MemoryStream(Encoding.Default.GetBytes(transform)))
				{
					// Reset the stream position.
					streamTransformer.Position = 0;

					using (MemoryStream streamOutput = new MemoryStream())
					{
						// The inner StreamWriter disposes its stream, so streamOutput is already
						// closed here; ToArray still works on a closed MemoryStream.
						Transform(streamInput, streamTransformer, streamOutput);
						// Flush the output to the stream.
						streamOutput.Flush();

						// Copy the data from the buffer to the result.
						result = Encoding.UTF8.GetString(streamOutput.ToArray());

						streamOutput.Close();
					}
					streamTransformer.Close();
				}
				streamInput.Close();
			}
			return result;
		}

		public static void Transform(Stream input, Stream transform, Stream output)
		{
			// Prepare the XmlUrlResolver to use default credentials.
			XmlUrlResolver resolver = new XmlUrlResolver();
			// Credentials apply only to imports and includes that the stylesheet resolves through
			// this resolver.
			resolver.Credentials = CredentialCache.DefaultCredentials;

			// Create the XslTransform and load the stylesheet using the resolver.
			using (XmlTextReader readerInput = new XmlTextReader(input))
			{
				// Entities and DTDs in the input and the stylesheet are not resolved, because both
				// readers have a null resolver.
				readerInput.XmlResolver = null;
				using (XmlTextReader readerTransform = new XmlTextReader(transform))
				{
					readerTransform.XmlResolver = null;
					XslCompiledTransform transformer = new XslCompiledTransform();
					// Null settings mean the default XSLT settings, which leave the document()
					// function and embedded scripts off.
					transformer.Load(readerTransform, null, resolver);

					// Load the XML document from the input reader.
					XPathDocument document = new XPathDocument(readerInput);

					// Create a writer and execute the transform.
					using (StreamWriter writer = new StreamWriter(output))
					{
						// The writer is disposed after the transform, so it flushes and closes the
						// output stream the caller passed in.
						transformer.Transform(document, null, writer);
					}
				}
			}
		}
	}
}
