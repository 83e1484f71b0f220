using System;
using System.Drawing;
using System.Globalization;
using System.Xml;
using System.Xml.XPath;

namespace SAP.Reporting
{
	/// <summary>
	/// Summary description for DrawingUtils.
	/// </summary>
	public class DrawingUtils
	{
		private DrawingUtils ()
		{
		}

		/// <summary>
		/// Text that parses as hex is taken as a packed ARGB value, so "FF0000FF" gives opaque
		/// blue; anything else is looked up as a colour name.
		/// </summary>
		public static Color GetColor (string argbOrName)
		{
			try
			{
				// Any parse failure, including null input, falls through to the name lookup.
				int argb = Int32.Parse (argbOrName, NumberStyles.HexNumber);
				return Color.FromArgb (argb);
			}
			catch
			{
				return Color.FromName (argbOrName);
			}
		}

		public static string PointToString (Point p)
		{
			return string.Format ("{0},{1}",p.X, p.Y);
		}

		/// <summary>
		/// Expects the "X,Y" form written by PointToString; fewer than two tokens throws
		/// IndexOutOfRangeException.
		/// </summary>
		public static Point StringToPoint (string str)
		{
			string [] tokens = str.Split (',');
			return new Point (int.Parse (tokens [0]),int.Parse (tokens [1]));
		}

		/// <summary>
		/// Generates an XML of the Font
		/// </summary>
		/// <param name="f">The Font</param>
		/// <returns>An Xml fragment containing the font information</returns>
		public static string FontToXml (Font f)
		{
			XmlStringWriter writer = new XmlStringWriter ("Font");

			FontToXml (f, writer);
			return writer.ToString ();
		}

		/// <summary>
		/// Generates an XML of the font
		/// </summary>
		/// <param name="f">The Font</param>
		/// <param name="writer">An open <b>XmlTextWriter</b> to be used</param>
		public static void FontToXml (Font f, XmlTextWriter writer)
		{
			writer.WriteAttributeString ("Name",
				f.FontFamily.Name);
			// Invariant culture keeps "10.5" from becoming "10,5" on other locales, matching the
			// invariant parse in GetFont.
			writer.WriteAttributeString ("Size",
				f.Size.ToString (NumberFormatInfo.InvariantInfo));
			writer.WriteAttributeString ("Unit",
				f.Unit.ToString ());
			writer.WriteAttributeString ("Style",
				f.Style.ToString ());
			writer.WriteAttributeString ("GdiCharSet",
				f.GdiCharSet.ToString ());

			writer.WriteAttributeString ("GdiVerticalFont",
				f.GdiVerticalFont.ToString ());
		}

		/// <summary>
		/// Construct a font out of an xml fragment
		/// </summary>
		/// <param name="xml">The Xml containing the Font information</param>
		/// <returns>A Font object</returns>
		public static Font XmlToFont (string xml)
		{
			XmlStringReader reader = new XmlStringReader (xml);
			return XmlToFont (reader);
		}

		/// <summary>
		/// Gets a font from an open XmlReader
		/// </summary>
		/// <param name="reader">The XmlReader</param>
		/// <returns>A Font object</returns>
		public static Font XmlToFont (XmlTextReader reader)
		{
			return GetFont (
				reader.GetAttribute ("Name"),
				reader.GetAttribute ("Size"),
				reader.GetAttribute ("Unit"),
				reader.GetAttribute ("Style"),
				reader.GetAttribute ("GdiCharSet"),
				reader.GetAttribute ("GdiVerticalFont")
				);
		}

		/// <summary>
		/// Constructs a font out of the attribute values read from the xml
		/// </summary>
		/// <returns>A Font object</returns>
		private static Font GetFont (string name,string size,string gfxUnit,string style, string gdiCharSet,string gdiVerticalFont)
		{
			float emSize = float.Parse (size,NumberFormatInfo.InvariantInfo);
			GraphicsUnit unit = (GraphicsUnit)Enum.Parse (typeof (GraphicsUnit),gfxUnit);
			FontStyle fontStyle = (FontStyle) Enum.Parse (typeof (FontStyle), style);
			byte charSet = byte.Parse (gdiCharSet);
			bool vertical = bool.Parse (gdiVerticalFont);

			return new Font (
				name,
				emSize,
				fontStyle,
				unit,
				charSet,
				vertical);
		}

		/// <summary>
		/// Constructs a font out of the XmlNavigator object positioned at the <b>Font</b> element
		/// </summary>
		/// <param name="nav">The navigator</param>
		/// <returns>A Font object</returns>
		public static Font XmlToFont (XPathNavigator nav)
		{
			return GetFont (
				nav.GetAttribute ("Name",""),
				nav.GetAttribute ("Size",""),
				nav.GetAttribute ("Unit",""),
				nav.GetAttribute ("Style",""),
				nav.GetAttribute ("GdiCharSet",""),
				nav.GetAttribute ("GdiVerticalFont","")
				);
		}
	}
}
