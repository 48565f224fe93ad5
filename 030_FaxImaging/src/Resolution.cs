namespace Fax.Imaging
{
	/// <summary>
	/// Resolution of an image
	/// </summary>
	public struct Resolution
	{
		/// <summary>
		/// Resolutions are double values; callers cast them to float when passing them to
		/// Bitmap.SetResolution.
		/// </summary>
		private readonly double horizontal;

		private readonly double vertical;

		/// <summary>
		/// Initializes a new instance of the <see cref="Resolution"/> structure.
		/// </summary>
		/// <param name="horizontal">The horizontal.</param>
		/// <param name="vertical">The vertical.</param>
		public Resolution(double horizontal,double vertical) {
			// The struct is immutable and has no validation, so zero or negative values are stored
			// as they are given.
			this.horizontal = horizontal;
			this.vertical = vertical;
		}

		/// <summary>
		/// Gets the vertical.
		/// </summary>
		public double Vertical => vertical;

		/// <summary>
		/// Gets the horizontal.
		/// </summary>
		public double Horizontal => horizontal;
	}
}
