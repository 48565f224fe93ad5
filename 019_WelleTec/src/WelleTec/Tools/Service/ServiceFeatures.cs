/*
 * Optional service capabilities as flags; None is 0, and pause and continue is bit 0x01.
 */
using System;

namespace WelleTec.Tools.Service
{
	[Flags]
	public enum ServiceFeatures
	{
		None,
		SupportsPauseAndContinue = 0x01
	}
}
