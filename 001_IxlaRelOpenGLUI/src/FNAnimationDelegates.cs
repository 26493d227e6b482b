namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// Animate delegate.
	/// </summary>
	/// <remarks>
	///   <para>The animate delegate is called where the client wants to animate an object.  For example, the client might
	/// want to change the opacity of a <see cref="FNControl"/> object from 0% to 100%.</para>
	/// </remarks>
	/// <param name="animation">
	///   This is the <see cref="FNAnimation"/> object that owns this delegate.
	/// </param>
	/// <param name="percent">
	///   This contains the percentage value (0.0 .. 1.0) where the animation should be at this point in time.
	/// </param>
	public delegate void FNAnimationAnimate(FNAnimation animation, float percent);

	/// <summary>
	/// Animation begin/end delegate.
	/// </summary>
	/// <remarks>
	///   <para>The animation begin/end delegates are called when the animation begins and ends (i.e., when the
	/// animation has been completed).</para>
	/// </remarks>
	/// <param name="animation">
	///   This is the <see cref="FNAnimation"/> object that owns this delegate.
	/// </param>
	public delegate void FNAnimationBeginEnd(FNAnimation animation);

	/// <summary>
	/// Animation flags.
	/// </summary>
	public enum FNAnimationFlags
	{
		/// <summary>
		/// No animation.  Nothing happens.
		/// </summary>
		None,

		/// <summary>
		/// Show.  This is the typical animation to slide a control up, or to fade it in.
		/// </summary>
		Show = 1,

		/// <summary>
		/// Hide.  This is the typical animation to slide a control down, or to fade it out.
		/// </summary>
		Hide = 2
	};
}
