using System;
using CoreGraphics;
using UIKit;

namespace MonoTouch.Design {
	/// <summary>
	/// An image view of the designer's own, which preflight never gives a placeholder image.
	/// </summary>
	public class DesignerImageView : UIImageView {
	}

	[Flags]
	public enum PlaceholderStyle { Default = 0, Error = 1, CenterView = 2, Inset = 4, CenterViewController = 8 }

	/// <summary>
	/// Stands for a view that can't be shown, at that view's frame: grey, or pink for an error.
	/// </summary>
	public class PlaceholderView : UIView {
		public PlaceholderView (string name, PlaceholderStyle style, Type type, UIView view)
		{
			Name = name;
			if (view != null)
				Frame = view.Frame;
			BackgroundColor = style.HasFlag (PlaceholderStyle.Error) ? UIColor.FromRGBA (1, 0.8f, 0.8f, 1) : UIColor.FromWhiteAlpha (0.9f, 1);
		}

		public string Name { get; }
	}

	public class PlaceholderViewController : UIViewController {
		public PlaceholderViewController (string name, PlaceholderStyle style, Type type, UIView view)
		{
			View = new PlaceholderView (name, style, type, view);
		}
	}

	public static class ImageResourceManager {
		public static UIImage DrawPlaceholder (CGSize size)
		{
			return Draw (size, UIColor.FromWhiteAlpha (0.85f, 1));
		}

		/// <summary>
		/// The dark placeholder of an empty WatchKit element. Its label names the element; the stand-in for
		/// iOS draws no text, so the label is not shown.
		/// </summary>
		public static UIImage DrawWKInterfaceGroupPlaceholder (CGSize size, string label)
		{
			return Draw (size, UIColor.FromWhiteAlpha (0.2f, 1));
		}

		static UIImage Draw (CGSize size, UIColor color)
		{
			if (size.Width <= 0 || size.Height <= 0)
				return null;
			UIGraphics.BeginImageContextWithOptions (size, false, 0);
			try {
				new UIView (new CGRect (CGPoint.Empty, size)) { BackgroundColor = color }.Layer.RenderInContext (UIGraphics.GetCurrentContext ());
				return UIGraphics.GetImageFromCurrentImageContext ();
			} finally {
				UIGraphics.EndImageContext ();
			}
		}
	}
}
