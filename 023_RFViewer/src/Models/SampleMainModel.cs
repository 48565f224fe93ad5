/*
 * Fills a main model with a timestamped name and one sample image document.
 */
using System;

namespace RFViewer.Models
{
	public class SampleMainModel : MainModel
	{
		public SampleMainModel()
		{
			DocumentName = string.Format("Fax received at {0}", DateTime.Now);
			Add(new SampleImageDocumentModel(){Key="Sample Image"});
		}
	}
}
