using System;
using System.Linq;
using CoreGraphics;
using Foundation;
using UIKit;

namespace MonoTouch.Design {
	public static class NativeExtensions {
		public static bool ApplicationUsesLegacyUI => Xamarin.Designer.NativeExtensions.ApplicationUsesLegacyUI;

		/// <summary>
		/// RGB and grey colours can be read as RGBA; a pattern colour, which carries only alpha, can't.
		/// </summary>
		public static bool CanGetRGBA (UIColor color)
		{
			return color.CGColor.NumberOfComponents >= 2;
		}

		public static UIWindow[] GetAllWindows (bool includeHidden)
		{
			return UIApplication.SharedApplication.Windows.Where (w => includeHidden || !w.Hidden).ToArray ();
		}

		/// <summary>
		/// What the screen shows: the visible windows, lowest level first. Null when none is visible.
		/// </summary>
		public static UIImage CaptureScreenImage ()
		{
			var windows = GetAllWindows (false).OrderBy (w => w.WindowLevel).ToArray ();
			nfloat width = 0, height = 0;
			foreach (var window in windows) {
				width = nfloat.Max (width, window.Frame.X + window.Frame.Width);
				height = nfloat.Max (height, window.Frame.Y + window.Frame.Height);
			}
			if (width <= 0 || height <= 0)
				return null;
			UIGraphics.BeginImageContextWithOptions (new CGSize (width, height), true, 0);
			try {
				foreach (var window in windows)
					window.DrawViewHierarchy (window.Frame, true);
				return UIGraphics.GetImageFromCurrentImageContext ();
			} finally {
				UIGraphics.EndImageContext ();
			}
		}

		/// <summary>
		/// Hides the items of the status bar, so that it draws as a plain bar.
		/// </summary>
		public static bool TryHideStatusBarViews (UIApplication application)
		{
			var window = GetStatusBarWindow (application);
			if (window == null)
				return false;
			foreach (var bar in window.Subviews)
				foreach (var item in bar.Subviews)
					item.Hidden = true;
			return true;
		}

		public static UIWindow GetStatusBarWindow (UIApplication application)
		{
			return application.StatusBarWindow;
		}

		public static CGRect GetStatusBarFrame (UIApplication application)
		{
			return application.StatusBarFrame;
		}

		/// <summary>
		/// Puts replacement where view stood in its superview, at its frame, and returns it.
		/// </summary>
		public static UIView ReplaceWith (this UIView view, UIView replacement)
		{
			replacement.Frame = view.Frame;
			var superview = view.Superview;
			if (superview != null) {
				superview.InsertSubview (replacement, Array.IndexOf (superview.Subviews, view));
				view.RemoveFromSuperview ();
			}
			return replacement;
		}

		public static bool OverridesAwakeFromNib (this Type type)
		{
			return type.GetMethod ("AwakeFromNib", Type.EmptyTypes).DeclaringType != typeof (NSObject);
		}
	}
}
