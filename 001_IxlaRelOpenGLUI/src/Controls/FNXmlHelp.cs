/*
 * Shows help text loaded from XML in a scrolling area. Loading turns each section element under
 * the help root into a section control, which builds a title, bullet images, number labels, links
 * and text blocks from its children in document order. Refresh stacks the sections vertically,
 * sets the content size and then applies any scroll to a named section requested before the view
 * had a width.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Xml;
using IxlaRel.OpenGL.Res;

namespace IxlaRel.OpenGL.UI.Controls
{
	public class FNXmlHelp : FNScrollArea
	{
		#region Static fields

		public static Color DefaultTitleColor = Color.FromArgb(18, 85, 185);

		#endregion


		#region Member variables

		protected XmlDocument doc = null;
		protected FNTextBlockParams parms = null;
		protected FNXmlHelpSectionList sections = new FNXmlHelpSectionList();
		protected string scrollToName = null;
		protected int space = 0;

		protected Color titleColor = DefaultTitleColor;

		#endregion


		#region FNXmlHelp methods

		public FNXmlHelp(FNCanvas canvas, string name, FNTextBlockParams parms = null) : base (canvas, name)
		{
			// Default text parameters use the default font size in black; the atlas resize handler
			// is attached only for these, and it marks the view and every section for refresh.
			if (parms == null)
			{
				parms = new FNTextBlockParams(canvas.GetFont(FNFont.DefaultFontSize, false, false, false, true), FNWrapType.Word, 0);
				parms.TextColor = Color.Black;
				if (parms.Font != null) parms.Font.AtlasResized += HandleFontAtlasResized;
			}
			this.parms = parms;

			space = FNCanvas.Scale(10);

			CanFocus = true;
			BackgroundColor = Color.White;

			PositionChanged += HandlePositionChanged;
		}

		public override void Refresh(bool force = false)
		{
			// Layout needs text parameters and a positive width; until then nothing happens and a
			// pending section scroll stays stored.
			if ((needsRefresh | force) && parms != null && Width > 0)
			{
				// arrange sections vertically, and determine new content height
				int y = space;
				// Worked example: Width 300, scroll bar 20 and space 10 give content width 280 and
				// section width 260; sections 100 and 50 high land at Y 10 and 120, and the
				// content height is 180.
				int width = Width - VerticalScrollBarWidth;
				foreach (FNXmlHelpSection section in sections)
				{
					section.Y = y;
					section.Width = width - space * 2;
					section.Refresh(force);
					y += section.Height + space;
				}

				// now we know the content size
				ContentSize = new Size(width, y);

				// set the x-coordinates of the sections
				int x = space;
				// When the content fits (180 high in a view at least 180 high), sections shift
				// right by half the unused scroll bar width, from X 10 to 20.
				if (y <= Height) x += VerticalScrollBarWidth / 2;		// add half the width of the scroll bar if it's not needed
				foreach (FNXmlHelpSection section in sections)
				{
					section.X = x;
				}

				base.Refresh(force);

				if (!String.IsNullOrEmpty(scrollToName))
				{
					// Refresh is passed as false here because this already runs inside Refresh.
					ScrollToSection(scrollToName, false);
					scrollToName = null;
				}
			}
		}

		private void HandlePositionChanged(object sender, EventArgs e)
		{
			scrollToName = null;
		}

		private void HandleFontAtlasResized(object sender, EventArgs e)
		{
			SetNeedsRefresh();
			foreach (FNXmlHelpSection section in sections)
			{
				section.SetNeedsRefresh();
			}
		}

		public void Load(string fileName)
		{
			try
			{
				doc = new XmlDocument();
				// With no resolver the document fetches no external resources such as DTDs; load
				// and parse errors are logged, not thrown.
				doc.XmlResolver = null;
				doc.Load(fileName);
				Load(doc);
			}
			catch (Exception e)
			{
				FNLogger.Error("FNXmlHelp.Load: {0}", e.ToString());
			}
		}

		public void Load(System.IO.Stream stream)
		{
			try
			{
				doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load(stream);
				Load(doc);
			}
			catch (Exception e)
			{
				FNLogger.Error("FNXmlHelp.Load: {0}", e.ToString());
			}
		}

		public void LoadXml(string xml)
		{
			try
			{
				doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.LoadXml(xml);
				Load(doc);
			}
			catch (Exception e)
			{
				FNLogger.Error("FNXmlHelp.Load: {0}", e.ToString());
			}
		}

		public void Load(XmlDocument doc)
		{
			try
			{
				// Old sections are removed from the control and the list first, so loading
				// replaces content; a missing help root makes SelectNodes throw, which is logged
				// and leaves no sections.
				foreach (FNXmlHelpSection section in sections) Remove(section);
				sections.Clear();

				XmlNode helpNode = doc.SelectSingleNode("help");
				XmlNodeList sectionNodes = helpNode.SelectNodes("section");
				foreach (XmlNode sectionNode in sectionNodes)
				{
					FNXmlHelpSection section = new FNXmlHelpSection(this, sectionNode, parms, space);
					sections.Add(section);
					Add(section);
				}
			}
			catch (Exception e)
			{
				FNLogger.Error("FNXmlHelp.Load: {0}", e.ToString());
			}
		}

		#endregion


		#region Properties

		public Color TitleColor		// the color to use for section titles
		{
			get { return titleColor; }
			// Existing sections get the new color here; sections built later read it from this
			// property.
			set { if (value != titleColor) { titleColor = value; foreach (var section in sections) section.TitleColor = titleColor; } }
		}

		public FNXmlHelpSectionList Sections
		{
			get { return sections; }
		}

		#endregion


		#region Methods

		/// <summary>
		/// Puts a named section's top, less the spacing, at the top of the view, clamped so no
		/// space shows below the content: section Y 400 and space 10 give 390, and with content 600
		/// and visible 300 the offset becomes 300. Without a width the name is kept for Refresh; an
		/// unknown name does nothing.
		/// </summary>
		public void ScrollToSection(string sectionName, bool refresh = true)
		{
			if (Width > 0)
			{
				// find the section
				foreach (FNXmlHelpSection section in sections)
				{
					// if this is the section, get its y coordinate, make it visible, and refresh if requested
					if (section.SectionName == sectionName)
					{
						int y = section.Y - space;
						if (ContentSize.Height - y < VisibleContentSize.Height)
						{
							y = ContentSize.Height - VisibleContentSize.Height;
							if (y < 0) y = 0;
						}
						ContentOffset = new Point(ContentOffset.X, y);
						if (refresh) Refresh(true);
						break;
					}
				}

			}
			else scrollToName = sectionName;
		}

		#endregion
	}

	/// <summary>
	/// One help section: the constructor reads the optional name and title attributes, then turns
	/// p, ol, ul and a children into controls, skipping any other element names.
	/// </summary>
	public class FNXmlHelpSection : FNControl
	{
		FNXmlHelp					help;									// the help view
		XmlNode						sectionNode;							// the section node
		FNTextBlockParams			parms;									// text block parameters
		FNLabel						titleLabel = null;						// section title label
		Dictionary<FNLabel, string>	hyperlinks = new Dictionary<FNLabel, string>();		// hyperlink labels and corresponding URIs
		string						sectionName = null;						// section name
		int							space;									// amount of space between controls

		public FNXmlHelpSection(FNXmlHelp help, XmlNode sectionNode, FNTextBlockParams parms, int space, string name = null) : base(help.Canvas, name)
		{
			this.help = help;
			this.sectionNode = sectionNode;
			this.parms = parms;
			this.space = space;

			int x = 0;

			// get the name from the node (if any)
			XmlNode nameNode = sectionNode.Attributes.GetNamedItem("name");
			if (nameNode != null) sectionName = nameNode.Value;

			// get the title from the node (if any)
			XmlNode titleNode = sectionNode.Attributes.GetNamedItem("title");
			if (titleNode != null)
			{
				titleLabel = FNUtils.CreateLabel(canvas, "titleLabel", titleNode.Value, FNFont.DefaultTitleFontSize, true);
				titleLabel.TextColor = help.TitleColor;
				titleLabel.X = x;
				Add(titleLabel);
			}

			foreach (XmlNode innerNode in sectionNode.ChildNodes)
			{
				if (innerNode.Name == "p")
				{
					CreateBlocks(x, innerNode.InnerText);
				}
				else if (innerNode.Name == "ol")
				{
					ProcessOrderedList(x, innerNode);
				}
				else if (innerNode.Name == "ul")
				{
					ProcessList(x, innerNode);
				}
				else if (innerNode.Name == "a")
				{
					ProcessHyperlink(x, innerNode);
				}
			}
		}

		public override void Refresh(bool force = false)
		{
			// Children are stacked in the order added. Title, text blocks and link labels advance
			// y; bullet images and number labels do not, so they share the row of the text block
			// added right after them.
			if ((needsRefresh | force) && Width > 0)
			{
				int y = 0;
				foreach (FNControl control in Controls)
				{
					control.Y = y;
					if (control == titleLabel)
					{
						control.Refresh(force);
						y += control.Height + space;
					}
					else if (control is FNTextBlock)
					{
						control.Width = Width - control.X;
						control.Refresh(force);
						y += control.Height + space;
					}
					else if (control is FNImage)
					{
						// Centers a bullet on the first text line; font height 20 and bullet
						// height 8 push it down by 6.
						control.Y += (parms.Font.Height - control.Height) / 2;
					}
					else if (control is FNLabel)
					{
						FNLabel label = control as FNLabel;
						if (hyperlinks.ContainsKey(label))
						{
							control.Width = Width - control.X;
							control.Refresh(force);
							y += control.Height + space;
						}
					}
				}
				Height = y;
				base.Refresh(force);
			}
		}

		public override void SetNeedsRefresh()
		{
			base.SetNeedsRefresh();
			// Children are marked as well, so a refresh after a font atlas change lays out every
			// label and block again.
			foreach (FNControl control in Controls) control.SetNeedsRefresh();
		}

		private void ProcessList(int x, XmlNode listNode)
		{
			// Each list indents by space, and text starts after the bullet plus space: x 0, space
			// 10 and bullet width 8 put bullets at 10 and text at 28, and a nested list indents
			// from 28.
			x += space;
			int textX = x + FNRes.Image.Bullet.Width + space;

			foreach (XmlNode node in listNode.ChildNodes)
			{
				if (node.Name == "li")
				{
					FNImage bulletImage = new FNImage(canvas, "bulletImage", FNRes.Image.Bullet);
					bulletImage.X = x;
					Add(bulletImage);
					CreateBlocks(textX, node.InnerText);
				}
				else if (node.Name == "ol")
				{
					ProcessOrderedList(textX, node);
				}
				else if (node.Name == "ul")
				{
					ProcessList(textX, node);
				}
			}
		}

		private void ProcessOrderedList(int x, XmlNode listNode)
		{
			x += space;
			int n = 0;
			int maxLabelWidth = 0;
			FNTextBlockList allBlocks = new FNTextBlockList(canvas, parms, Int32.MaxValue);
			XmlNodeList nodes = listNode.SelectNodes("li");
			List<FNLabel> labels = new List<FNLabel>();

			// First pass makes the labels 1., 2., and so on for the direct li children and finds
			// the widest, so every item's text starts at one column; with ten items the width of
			// 10. sets it.
			foreach (XmlNode node in nodes)
			{
				FNLabel label = FNUtils.CreateLabel(canvas, "nodeLabel", String.Format("{0}.", ++n), false);
				label.Font = parms.Font;
				label.TextColor = parms.TextColor;
				label.X = x;
				labels.Add(label);
				if (label.Width > maxLabelWidth) maxLabelWidth = label.Width;
			}

			n = 0;
			int textX = x + maxLabelWidth + space;

			// Second pass walks the same direct li children in document order, so labels[n] pairs
			// with its item; a nested list starts its own numbering at 1.
			foreach (XmlNode node in listNode.ChildNodes)
			{
				if (node.Name == "li")
				{
					Add(labels[n++]);
					FNTextBlockList blocks = CreateBlocks(textX, node.InnerText);
					allBlocks.AddRange(blocks);
				}
				else if (node.Name == "ol")
				{
					ProcessOrderedList(textX, node);
				}
				else if (node.Name == "ul")
				{
					ProcessList(textX, node);
				}
			}
		}

		private void ProcessHyperlink(int x, XmlNode urlNode)
		{
			FNLabel label = FNUtils.CreateLabel(canvas, "hyperlinkLabel", urlNode.InnerText, parms.Font.Size, FNTextAutoSize.WidthHeight, false, true, false);
			label.TextColor = parms.TextColor;
			label.X = x;
			label.TouchEnabled = true;
			label.Tapped += HyperlinkLabel_Tapped;
			Add(label);
			// A link without href maps to an empty string, which a tap then passes to OpenUri.
			hyperlinks.Add(label, urlNode.Attributes["href"] != null ? urlNode.Attributes["href"].InnerText : "");
		}

		private void HyperlinkLabel_Tapped(object sender, EventArgs e)
		{
			canvas.OpenUri(hyperlinks[sender as FNLabel]);
		}

		/// <summary>
		/// Runs of two or more whitespace characters become one space, then each literal backslash
		/// followed by n becomes a real line break, so the XML text can force new lines.
		/// </summary>
		private FNTextBlockList CreateBlocks(int x, string str)
		{
			// remove extraneous whitespace
			str = Regex.Replace(str, @"\s{2,}", " ");
			if (str.Contains("\\n")) str = str.Replace("\\n", "\n");

			// create blocks
			FNTextBlockList blocks = new FNTextBlockList(canvas, parms, Int32.MaxValue);
			blocks.Text = str;
			// Blocks join this section now with their X set; their width is set later by Refresh.
			blocks.AddToControl(this);

			// set x of each block
			foreach (var block in blocks) block.X = x;

			return blocks;
		}

		public Color TitleColor		// the color to use for the section title label
		{
			set { if (titleLabel != null && value != titleLabel.TextColor) titleLabel.TextColor = value; }
		}

		public string Title	// get the section title
		{
			get
			{
				if (titleLabel == null) return "";
				return titleLabel.Text;
			}
		}

		public string SectionName	// the section name
		{
			get { return sectionName; }
		}
	}

	public class FNXmlHelpSectionList : List<FNXmlHelpSection>
	{
	}
}
