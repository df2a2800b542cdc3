using System.Linq;
using System.Xml.Linq;
using UIKit;

namespace MonoTouch.Design {
	/// <summary>
	/// Reads the values that Interface Builder writes as XML.
	/// </summary>
	public static class TypeParser {
		/// <summary>
		/// &lt;color red="" green="" blue="" alpha=""/&gt; or &lt;color white="" alpha=""/&gt;; null for any other.
		/// </summary>
		public static UIColor ParseColor (XElement element)
		{
			if (element.Attribute ("red") != null)
				return UIColor.FromRGBA (Read (element, "red"), Read (element, "green"), Read (element, "blue"), Read (element, "alpha", 1));
			if (element.Attribute ("white") != null)
				return UIColor.FromWhiteAlpha (Read (element, "white"), Read (element, "alpha", 1));
			return null;
		}

		/// <summary>
		/// &lt;textAttributes&gt; with a &lt;color key="textColor"/&gt; and a &lt;fontDescription pointSize=""/&gt;.
		/// </summary>
		public static UIStringAttributes ParseTextAttributes (XElement element)
		{
			var color = element.Elements ("color").FirstOrDefault (e => (string) e.Attribute ("key") == "textColor");
			var font = element.Element ("fontDescription");
			return new UIStringAttributes {
				ForegroundColor = color == null ? null : ParseColor (color),
				Font = font == null ? null : UIFont.SystemFontOfSize (Read (font, "pointSize")),
			};
		}

		static nfloat Read (XElement element, string name, double missing = 0)
		{
			return (nfloat) ((double?) element.Attribute (name) ?? missing);
		}
	}
}
