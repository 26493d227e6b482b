namespace IxlaRel.OpenGL.UI.Settings
{
	/// <summary>
	/// The different types of row accessories that can be chosen for an <see cref="FNList"/> row.
	/// </summary>
	/// <remarks>
	/// The different image resources are defined in the <see cref="FNResources.AccessoryImageInfo"/> class.
	/// </remarks>
	public enum FNAccessoryType
	{
		/// <summary>
		/// No accessory.  nil <see cref="FNListRow.AccessoryIcon"/>, <see cref="FNListRow.AccessoryHighligthedIcon"/>,
		/// and <see cref="FNListRow.AccessoryAction"/> properties.
		/// </summary>
		None,

		/// <summary>
		/// Check.  Has a check-mark icon and no highlighted icon.
		/// </summary>
		Check,

		/// <summary>
		/// Right chevron.  Has a single accessory icon, which is a right chevron.
		/// </summary>
		Chevron,

		/// <summary>
		/// Delete Indicator.  Has an icon that indicates that the row can be deleted.
		/// </summary>
		Delete,

		/// <summary>
		/// Edit ellipsis.  Has an icon that is an ellipses in a gray disc.
		/// </summary>
		Edit,

		/// <summary>
		/// Settings.  Has an icon that is a gear icon (like a settings icon).
		/// </summary>
		Settings,

		/// <summary>
		/// Add.
		/// </summary>
		Add,

		/// <summary>
		/// Copy.
		/// </summary>
		Copy,

		/// <summary>
		/// Custom icons.  You must provide images to use as accessories during initialization.
		/// </summary>
		Custom
	}
}
