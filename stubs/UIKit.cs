// Stand-in for iOS (UIKit): iOS can't run here. Views are rectangles that draw their background colour (an
// image view its image), then their subviews, through SkiaSharp. It lays out with iOS's own figures: a
// status bar 20 points high, a navigation bar 44 high just under it, a tab bar 49 high at the bottom.
using System;
using System.Collections.Generic;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using SkiaSharp;

namespace UIKit {
	[Flags]
	public enum UIRectEdge { None = 0, Top = 1, Left = 2, Bottom = 4, Right = 8, All = 15 }

	public enum UIUserInterfaceIdiom { Unspecified = -1, Phone, Pad }

	// What UIKit's autoresizing masks do for the stand-in's own bars and contents.
	[Flags]
	enum Autoresizing { None = 0, FlexibleWidth = 1, FlexibleHeight = 2, FlexibleTopMargin = 4 }

	public struct UIEdgeInsets {
		public nfloat Top, Left, Bottom, Right;
	}

	public class UIColor : NSObject {
		readonly nfloat red, green, blue, alpha;

		UIColor (nfloat red, nfloat green, nfloat blue, nfloat alpha, nint components)
		{
			this.red = red;
			this.green = green;
			this.blue = blue;
			this.alpha = alpha;
			CGColor = new CGColor (components);
		}

		public CGColor CGColor { get; }

		public static UIColor FromRGBA (nfloat red, nfloat green, nfloat blue, nfloat alpha) => new UIColor (red, green, blue, alpha, 4);
		public static UIColor FromWhiteAlpha (nfloat white, nfloat alpha) => new UIColor (white, white, white, alpha, 2);
		// A pattern colour has no channels: it reads, and draws, as all zero.
		public static UIColor FromPatternImage (UIImage image) => new UIColor (0, 0, 0, 0, 1);

		public void GetRGBA (out nfloat red, out nfloat green, out nfloat blue, out nfloat alpha)
		{
			red = this.red;
			green = this.green;
			blue = this.blue;
			alpha = this.alpha;
		}

		internal SKColor ToSKColor () => new SKColor (Byte (red), Byte (green), Byte (blue), Byte (alpha));
		static byte Byte (nfloat channel) => (byte) Math.Round (Math.Clamp ((double) channel, 0, 1) * 255);
	}

	public class UIFont : NSObject {
		UIFont (nfloat size)
		{
			PointSize = size;
		}

		public nfloat PointSize { get; }

		public static UIFont SystemFontOfSize (nfloat size) => new UIFont (size);
	}

	public class UIStringAttributes {
		public UIColor ForegroundColor { get; set; }
		public UIFont Font { get; set; }
	}

	public class UIImage : NSObject {
		readonly SKImage image;
		readonly nfloat scale;

		internal UIImage (SKImage image, nfloat scale)
		{
			this.image = image;
			this.scale = scale;
		}

		public CGSize Size => new CGSize (image.Width / scale, image.Height / scale);

		// Draws into the current image context, if there is one.
		public void Draw (CGPoint point) => Draw (new CGRect (point, Size));

		internal void Draw (CGRect rect) => UIGraphics.GetCurrentContext ()?.Canvas.DrawImage (image, rect.ToSKRect ());

		public NSData AsPNG ()
		{
			using var data = image.Encode (SKEncodedImageFormat.Png, 100);
			return new NSData (data.ToArray ());
		}

		public override void Dispose () => image.Dispose ();
	}

	// The image contexts form a stack on each thread, as UIKit's do.
	public static class UIGraphics {
		[ThreadStatic] static Stack<CGContext> contexts;
		static Stack<CGContext> Contexts => contexts ??= new Stack<CGContext> ();

		// A zero or negative size opens no context. A scale of 0 is the screen's, 2.
		public static void BeginImageContextWithOptions (CGSize size, bool opaque, nfloat scale)
		{
			if (size.Width <= 0 || size.Height <= 0)
				return;
			if (scale <= 0)
				scale = 2;
			var bitmap = new SKBitmap ((int) Math.Ceiling ((double) (size.Width * scale)), (int) Math.Ceiling ((double) (size.Height * scale)));
			Contexts.Push (new CGContext (bitmap, scale));
		}

		public static CGContext GetCurrentContext () => Contexts.Count == 0 ? null : Contexts.Peek ();

		public static UIImage GetImageFromCurrentImageContext ()
		{
			var ctx = GetCurrentContext ();
			if (ctx == null)
				return null;
			ctx.Canvas.Flush ();
			return new UIImage (SKImage.FromBitmap (ctx.Bitmap), ctx.Scale);
		}

		public static void EndImageContext ()
		{
			if (Contexts.Count > 0)
				Contexts.Pop ().Dispose ();
		}
	}

	public class UIView : NSObject {
		readonly List<UIView> subviews = new List<UIView> ();
		CGRect frame;
		bool needsLayout;
		CALayer layer;
		internal Autoresizing Autoresizing;

		public UIView ()
		{
		}

		public UIView (CGRect frame)
		{
			this.frame = frame;
		}

		// A new size lays the subviews out again, and resizes those that autoresize.
		public CGRect Frame {
			get => frame;
			set {
				nfloat width = value.Width - frame.Width, height = value.Height - frame.Height;
				frame = value;
				if (width == 0 && height == 0)
					return;
				needsLayout = true;
				if (!AutosizesSubviews)
					return;
				foreach (var view in subviews) {
					var rect = view.frame;
					if (view.Autoresizing.HasFlag (Autoresizing.FlexibleWidth))
						rect.Width += width;
					if (view.Autoresizing.HasFlag (Autoresizing.FlexibleHeight))
						rect.Height += height;
					if (view.Autoresizing.HasFlag (Autoresizing.FlexibleTopMargin))
						rect.Y += height;
					view.Frame = rect;
				}
			}
		}

		public CGRect Bounds => new CGRect (CGPoint.Empty, frame.Size);
		public UIView [] Subviews => subviews.ToArray ();
		public UIView Superview { get; private set; }
		public CALayer Layer => layer ??= new CALayer (this);
		public nfloat Alpha { get; set; } = 1;
		public bool Hidden { get; set; }
		public bool AutosizesSubviews { get; set; } = true;
		public UIColor BackgroundColor { get; set; }

		public void AddSubview (UIView view) => InsertSubview (view, subviews.Count);

		public void InsertSubview (UIView view, nint atIndex)
		{
			view.RemoveFromSuperview ();
			subviews.Insert (Math.Min ((int) atIndex, subviews.Count), view);
			view.Superview = this;
			needsLayout = true;
		}

		public void RemoveFromSuperview ()
		{
			Superview?.subviews.Remove (this);
			Superview = null;
		}

		public virtual void Draw (CGRect rect)
		{
		}

		public virtual void LayoutSubviews ()
		{
		}

		public void SetNeedsLayout () => needsLayout = true;

		public void LayoutIfNeeded ()
		{
			if (needsLayout) {
				needsLayout = false;
				LayoutSubviews ();
			}
			foreach (var view in Subviews)
				view.LayoutIfNeeded ();
		}

		// Draws this view's tree into rect of the current image context.
		public bool DrawViewHierarchy (CGRect rect, bool afterScreenUpdates)
		{
			var ctx = UIGraphics.GetCurrentContext ();
			if (ctx == null || Bounds.IsEmpty)
				return false;
			if (afterScreenUpdates)
				LayoutIfNeeded ();
			ctx.Canvas.Save ();
			ctx.Canvas.Translate ((float) rect.X, (float) rect.Y);
			ctx.Canvas.Scale ((float) (rect.Width / frame.Width), (float) (rect.Height / frame.Height));
			Render (ctx);
			ctx.Canvas.Restore ();
			return true;
		}

		// Hidden and fully transparent views draw nothing. Draw draws into the current image context.
		internal void Render (CGContext ctx)
		{
			if (Hidden || Alpha <= 0)
				return;
			var canvas = ctx.Canvas;
			using var layerPaint = Alpha < 1 ? new SKPaint { Color = SKColors.Black.WithAlpha ((byte) (Alpha * 255)) } : null;
			// Only a partly transparent view needs a layer of its own to fade its tree as one.
			if (layerPaint != null)
				canvas.SaveLayer (layerPaint);
			else
				canvas.Save ();
			if (BackgroundColor != null) {
				using var paint = new SKPaint { Color = BackgroundColor.ToSKColor () };
				canvas.DrawRect (Bounds.ToSKRect (), paint);
			}
			Draw (Bounds);
			foreach (var view in subviews) {
				canvas.Save ();
				canvas.Translate ((float) view.frame.X, (float) view.frame.Y);
				view.Render (ctx);
				canvas.Restore ();
			}
			canvas.Restore ();
		}
	}

	public class UIImageView : UIView {
		public UIImage Image { get; set; }

		public override void Draw (CGRect rect) => Image?.Draw (rect);
	}

	public class UIScrollView : UIView {
		public CGSize ContentSize { get; set; }
		public UIEdgeInsets ContentInset { get; set; }
	}

	public class UINavigationBar : UIView {
		public UINavigationBar ()
		{
			BackgroundColor = UIColor.FromWhiteAlpha (0.97f, 1);
		}

		public bool Translucent { get; set; } = true;
		public UIColor TintColor { get; set; }
		public UIColor BarTintColor { get => BackgroundColor; set => BackgroundColor = value; }
		public UIStringAttributes TitleTextAttributes { get; set; }
	}

	public class UITabBar : UIView {
		public UITabBar ()
		{
			BackgroundColor = UIColor.FromWhiteAlpha (0.97f, 1);
		}

		public bool Translucent { get; set; } = true;
	}

	public class UINavigationItem : NSObject {
		public string Title { get; set; }
		public UIView TitleView { get; set; }
	}

	public class UITabBarItem : NSObject {
	}

	public class UIViewController : NSObject {
		UIView view;

		public UIView View { get => view ??= new UIView (); set => view = value; }
		public UINavigationItem NavigationItem { get; } = new UINavigationItem ();
		public virtual UITabBarItem TabBarItem { get; set; } = new UITabBarItem ();
		public UIRectEdge EdgesForExtendedLayout { get; set; } = UIRectEdge.All;
		internal List<UIViewController> ChildViewControllers { get; } = new List<UIViewController> ();

		public virtual void AddChildViewController (UIViewController childController) => ChildViewControllers.Add (childController);

		// A container's child fills the container's view, under its bars.
		internal void Show (UIViewController child)
		{
			var childView = child.View;
			childView.Frame = View.Bounds;
			childView.Autoresizing = Autoresizing.FlexibleWidth | Autoresizing.FlexibleHeight;
			View.InsertSubview (childView, 0);
		}
	}

	public class UINavigationController : UIViewController {
		public UINavigationController ()
		{
			View.AddSubview (NavigationBar);
		}

		public UINavigationController (UIViewController rootViewController) : this ()
		{
			PushViewController (rootViewController, false);
		}

		public UINavigationBar NavigationBar { get; } = new UINavigationBar { Frame = new CGRect (0, 20, 0, 44), Autoresizing = Autoresizing.FlexibleWidth };
		public bool NavigationBarHidden { get => NavigationBar.Hidden; set => NavigationBar.Hidden = value; }

		// The pushed controller's view takes the place of the one before.
		public void PushViewController (UIViewController viewController, bool animated)
		{
			if (ChildViewControllers.Count > 0)
				ChildViewControllers [ChildViewControllers.Count - 1].View.RemoveFromSuperview ();
			AddChildViewController (viewController);
			Show (viewController);
		}
	}

	public class UITabBarController : UIViewController {
		public UITabBarController ()
		{
			View.AddSubview (TabBar);
		}

		public UITabBar TabBar { get; } = new UITabBar { Frame = new CGRect (0, -49, 0, 49), Autoresizing = Autoresizing.FlexibleWidth | Autoresizing.FlexibleTopMargin };

		// The first child is the one shown.
		public override void AddChildViewController (UIViewController childController)
		{
			base.AddChildViewController (childController);
			if (ChildViewControllers.Count == 1)
				Show (childController);
		}
	}

	public class UIPageViewControllerDelegate : NSObject {
	}

	public class UIPageViewController : UIViewController {
		public UIPageViewControllerDelegate Delegate { get; set; }
	}

	// A new window is visible, and in the application's list of windows.
	public class UIWindow : UIView {
		UIViewController rootViewController;

		public UIWindow (CGRect frame) : base (frame)
		{
			UIApplication.SharedApplication.windows.Add (this);
		}

		public nfloat WindowLevel { get; set; }

		// The root's view joins the window at the window's bounds.
		public UIViewController RootViewController {
			get => rootViewController;
			set {
				rootViewController?.View.RemoveFromSuperview ();
				rootViewController = value;
				if (value != null) {
					value.View.Frame = Bounds;
					AddSubview (value.View);
				}
			}
		}
	}

	public class UIApplication : NSObject {
		internal readonly List<UIWindow> windows = new List<UIWindow> ();
		UIWindow statusBarWindow;

		public static UIApplication SharedApplication { get; } = new UIApplication ();

		public UIWindow [] Windows => windows.ToArray ();

		// The status bar stands in a window of its own, outside Windows: a black bar, 20 points high and as
		// wide as any screen, with its items (carrier, time, battery) in white.
		public UIWindow StatusBarWindow {
			get {
				if (statusBarWindow == null) {
					statusBarWindow = new UIWindow (new CGRect (0, 0, 320, 480)) { WindowLevel = 1000 };
					windows.Remove (statusBarWindow);
					var bar = new UIView (new CGRect (0, 0, 2048, 20)) { BackgroundColor = UIColor.FromWhiteAlpha (0, 1) };
					bar.AddSubview (new UIView (new CGRect (6, 4, 40, 12)) { BackgroundColor = UIColor.FromWhiteAlpha (1, 1) });
					statusBarWindow.AddSubview (bar);
				}
				return statusBarWindow;
			}
		}

		public CGRect StatusBarFrame => new CGRect (0, 0, StatusBarWindow.Frame.Width, 20);
	}

	// The stand-in runs as an iPhone.
	public class UIDevice : NSObject {
		public static UIDevice CurrentDevice { get; } = new UIDevice ();

		public UIUserInterfaceIdiom UserInterfaceIdiom => UIUserInterfaceIdiom.Phone;
	}
}
