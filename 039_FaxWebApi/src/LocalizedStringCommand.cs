/*
 * Request carrying an Issue, tagged with LocalizationIssue, and the string resources it concerns.
 */
using System.Collections.Generic;

namespace Fax.WebApi
{
	public class LocalizedStringCommand : IId
	{
		public string Id { get; set; }

		[EnumNameType(typeof(LocalizationIssue))]
		public string Issue { get; set; }

		public List<LocalizedStringResource> Resources { get; set; }
	}
}
