/*
 * Carries the drive letter, from 'A' to 'Z', whose media arrived or was removed.
 */
using System;

namespace WelleTec.Tools.UI
{
	public class MediaChangeEventArgs : EventArgs 
	{
	    private readonly char drive;
		
		public MediaChangeEventArgs(char drive) 
		{
			this.drive = drive;
		}

	    public char Drive
	    {
		    get { return drive; }
	    }
    }
}
