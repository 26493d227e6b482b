using System.Collections.Generic;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// List of the tabs of an <see cref="FNTabContainer"/>, in tab bar order.
	/// </summary>
	public class FNTabList : List<FNTab>
	{
	}
}
