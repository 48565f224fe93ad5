/*
 * A billing code with two info strings, a description and a numeric Flags value.
 */
using System;

namespace Fax.WebApi
{
	public class BillingCode : IId
	{
		public string Id { get; set; }
		public string BillInfo1 { get; set; }
		public string BillInfo2 { get; set; }
		public string Description { get; set; }
		public long Flags { get; set; }
	}
}
