namespace IxlaRel.OpenGL.UI.Settings
{
	/// <summary>
	/// Settings list item state.
	/// </summary>
	/// <remarks>
	/// This describes the state of an item being shown in an <see cref="FNList"/> control.  This value is used to select
	/// accessory images used at the far-right to provide extra information about the item, such as if a valid value has
	/// been entered for an item.
	/// </remarks>
	public enum FNItemState
	{
		/// <summary>
		/// Normal.  Nothing special to indicate.
		/// </summary>
		Normal,

		/// <summary>
		/// Good.  Indicates no problem, e.g., a valid value has been entered.
		/// </summary>
		Good,

		/// <summary>
		/// Bad.  Indicates a problem, e.g., an invalid value has been entered.
		/// </summary>
		Bad
	}
}
