using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

using CoreAnimation;
using CoreGraphics;
using Foundation;
using UIKit;

using Xamarin.Designer;

namespace MonoTouch.Design.Server {
public class Renderer {
public static void Preflight (ProxiedViewController vc)
{
	AwakenObject (vc);
	
	if (vc.View != null)
		Preflight (vc.View);
	
	// WatchKit controllers also preflight the backing UIViewController's view without
	// re-awakening, then each interface subview.
	if (vc is ProxiedWKInterfaceController) {
		var uivc = (UIViewController) vc.ProxiedObject;
		Preflight (vc, uivc.View, awaken: false);
		foreach (var subview in ((ProxiedWKInterfaceController) vc).Subviews)
			Preflight (subview);
	}
}

static readonly RectangleF iPhoneStandard = new RectangleF (PointF.Empty, DeviceTrait.IPhone35.Resolution.PointSize);
static readonly RectangleF iPhoneLong = new RectangleF (PointF.Empty, DeviceTrait.IPhoneRetina4.Resolution.PointSize);
static readonly RectangleF iphone47 = new RectangleF (PointF.Empty, DeviceTrait.IPhoneRetina47.Resolution.PointSize);
static readonly RectangleF iphone55 = new RectangleF (PointF.Empty, DeviceTrait.IPhoneRetina55.Resolution.PointSize);
static readonly RectangleF iPad = new RectangleF (PointF.Empty, DeviceTrait.IPadOriginal.Resolution.PointSize);
static readonly RectangleF appleTV4 = new RectangleF (PointF.Empty, DeviceTrait.AppleTV1080p.Resolution.PointSize);

/// <summary>
/// These split-view sizes are the tvOS detail and master column sizes at 1080 points high.
/// </summary>
static readonly RectangleF appleTVDetail = new RectangleF (PointF.Empty, new SizeF (1285, 1080));
static readonly RectangleF appleTVMaster = new RectangleF (PointF.Empty, new SizeF (634, 1080));

/// <summary>
/// The image scale for Render; 2 means a 320×568 content size gives a 640×1136 pixel PNG.
/// </summary>
public static int ScaleFactor = 2;

/// <summary>
/// Preflight the specified view's Frame with and without a superview.
/// </summary>
public static void Preflight (ProxiedView view)
{
	AwakenObject (view);
	
	foreach (var subview in view.Subviews)
		Preflight (subview);

	// Subviews are preflighted before their parent, so the parent draws with children already laid
	// out and given placeholders.
	Preflight (view, null, awaken: false);
}

public static void Preflight (ProxiedUiKitObject visual)
{
	Preflight (visual, null, awaken: true);
}

static void Preflight (ProxiedUiKitObject visual, UIView view, bool awaken = true)
{
	if (awaken)
		AwakenObject (visual);

	view = view ?? visual.ProxiedObject as UIView;

	if (view == null)
		return;
	
	// If there's no image provided at design-time, drawing it in the preflight phase will use the runtime image
	// instead of the placeholder image. The placeholder image has an aspect ratio, the actual image doesn't and
	// gets rendered incorrectly in that case.
	
	var imgView = view as UIImageView;
	// Designer image views are skipped. Placeholders go only on image views that have no image,
	// other than in WatchKit, where they are limited to WKInterfaceImage. Other WatchKit elements
	// get labeled placeholders when empty.
	if (imgView != null && !(imgView is DesignerImageView)) {
		if ((!visual.IsWatchKitStoryboard || visual is ProxiedWKInterfaceImage) && imgView.Image == null) {
			imgView.Image = ImageResourceManager.DrawPlaceholder (imgView.Frame.Size);
		} else if (visual.IsWatchKitStoryboard) {
			var row = visual.Parent as ProxiedWKInterfaceTableRow;
			// A table row whose group has no subviews is drawn as a "Table Row" placeholder
			// instead of per-element placeholders.
			if (row != null && !row.Group.Subviews.Any())
				imgView.Image = ImageResourceManager.DrawWKInterfaceGroupPlaceholder (imgView.Frame.Size, "Table Row");
			else {
				if (visual is ProxiedWKInterfaceGroup && !((ProxiedView) visual).Subviews.Any ())
					imgView.Image = ImageResourceManager.DrawWKInterfaceGroupPlaceholder (imgView.Frame.Size, "Group");
				if (visual is ProxiedWKInterfacePicker)
					imgView.Image = ImageResourceManager.DrawWKInterfaceGroupPlaceholder (imgView.Frame.Size, "Picker");
				if (visual is ProxiedWKInterfaceActivityRing)
					imgView.Image = ImageResourceManager.DrawWKInterfaceGroupPlaceholder (imgView.Frame.Size, "Activity Ring");
			}
		}
	}
	try {
		// Do magic mumbo jumbo voodoo?
		view.LayoutIfNeeded ();
		
		// Invoke LayoutSubviews
		view.LayoutSubviews ();
		
		// A zero or negative size would make an invalid image context, so drawing is skipped.
		var viewFrame = view.Frame;
		if (viewFrame.Width <= 0 || viewFrame.Height <= 0)
			return;
		
		// The context exists only to give Draw a target. The result is discarded, and the context
		// is always ended in finally.
		UIGraphics.BeginImageContextWithOptions (viewFrame.Size, false, 1.0f);
		try {
			// Draw in the graphics context, if our view has a size.
			view.Draw (view.Bounds);
		} catch (Exception ex) {
			// This is so that exceptions when drawing don't crash XS.
			visual.SetError (ex);
			// A view that throws while drawing is swapped for an error placeholder, so later
			// renders do not throw again.
			visual.ProxiedObject = view.ReplaceWith (new PlaceholderView (visual.DisplayClassName, PlaceholderStyle.Error | PlaceholderStyle.CenterView, view.GetType (), view));
		} finally {
			UIGraphics.EndImageContext ();
		}
	} catch (Exception ex) {
		visual.SetError (ex);
	}
}

static void AwakenObject (ProxiedUiKitObject model)
{
	// Only objects with a custom class are awakened, and AwakeFromNib is called only when that
	// type overrides it. Exceptions are wrapped and recorded on the model.
	if (model == null || String.IsNullOrEmpty (model.CustomClass))
		return;
	
	var nsobject = model.ProxiedObject as NSObject;
	if (nsobject == null)
		return;
	
	try {
		if (nsobject.GetType ().OverridesAwakeFromNib ())
			nsobject.AwakeFromNib ();
	} catch (Exception ex) {
		model.SetError (new ProxiedException (ex));
	}
}
		
		
		
		
// render
public static void Render (SimulatedMetricsContainer metrics, UIWindow window, VisualObject visual, object obj)
{
	// 1x is too small, 3x is too slow
	UIGraphics.BeginImageContextWithOptions ((CGSize) visual.ContentSize, false, ScaleFactor);
	var ctx = UIGraphics.GetCurrentContext ();
	Exception exception = null;
	
	var controller = obj as UIViewController;
	// For controllers, the screen capture supplies the background, so higher windows are hidden
	// first to keep them out of it.
	if (controller != null) {
		// Hide all windows above the current one
		var windows = NativeExtensions.GetAllWindows (true);
		foreach (var w in windows) {
			if (w.WindowLevel > window.WindowLevel)
				w.Hidden = true;
		}
		
		// hmm, I hate this but it actually makes custom tab bars render
		CATransaction.Flush ();
		
		// Now render the background image
		var background = NativeExtensions.CaptureScreenImage ();
		background.Draw (CGPoint.Empty);
		
		// Now redraw the status bar
		NativeExtensions.TryHideStatusBarViews (UIApplication.SharedApplication);
		var statusWindow = NativeExtensions.GetStatusBarWindow (UIApplication.SharedApplication);
		if (statusWindow != null && metrics.StatusBar != null) {
			statusWindow.Frame = window.Frame;
			statusWindow.Layer.RenderInContext (ctx);
		}
	}
	
	UIView view = obj as UIView;
	if (view != null && ctx != null)
		TryRender (view, ctx, ref exception);
	
	// Without a context there is nothing to end or read, so the image context is left as is.
	if (ctx == null)
		return;

	NSData data = null;
	using (var image = UIGraphics.GetImageFromCurrentImageContext ()) {
		UIGraphics.EndImageContext ();
		if (image != null)
			data = image.AsPNG ();
	}

	if (data == null)
		return;
	try {
		// The NSData bytes are copied into a managed array so the native buffer can be disposed in
		// finally.
		byte[] dataArray = new byte [(int) data.Length];
		Marshal.Copy (data.Bytes, dataArray, 0, (int) data.Length);
		
		visual.RenderedImage = dataArray;
		// A rendering exception is recorded only if no earlier error was set, so the first cause
		// is kept.
		if (visual.Error == null && exception != null)
			visual.SetError (exception);
		
	} finally {
		data.Dispose ();
	}
}

static bool TryRender (UIView view, CGContext ctx, ref Exception error)
{
	if (ServerParser.AtLeastiOS7) {
		// The new way
		try {
			// An empty bounds is reported as success without drawing.
			if (!view.Bounds.IsEmpty)
				view.DrawViewHierarchy (view.Bounds, true);
		} catch (Exception e) {
			error = e;
			return false;
		}
		return true;
	} else {
		// The old way
		bool getsVisible = false;
		// Layer rendering skips invisible views, so a fully transparent view is made opaque only
		// while rendering, then restored.
		if (view.Alpha == 0) {
			getsVisible = true;
			view.Alpha = 1;
		}
		var rendered = TryRender (view.Layer, ctx, ref error);
		if (getsVisible)
			view.Alpha = 0;
		return rendered;
	}
}

static bool TryRender (CALayer layer, CGContext ctx, ref Exception error)
{
	try {
		layer.RenderInContext (ctx);
		return true;
	} catch (Exception e) {
		error = e;
		return false;
	}
}

public static void ApplyMetrics (SimulatedMetricsContainer metrics, UIWindow window, ProxiedUiKitObject model, object obj)
{
	Preprocess (model, metrics, window);
}

static void Preprocess (ProxiedUiKitObject model, SimulatedMetricsContainer metrics, UIWindow window)
{
	var vcModel = model as ProxiedViewController;
	var controller = model.ProxiedObject as UIViewController;
	
	// Normally, we need to have an actual instance of UIViewController to render the controller
	// in its place. Sometimes (for Views that exist in Storyboards in Xcode 5), we can't actually 
	// create the view controller because SOE died a binary death. In this case, we create the 
	// default base object and attach the parsed View as the child, which lets us render anything
	// that has the correct size.
	if (controller == null) {
		// When no controller instance exists, a plain one hosts the parsed view. Autosizing is off
		// so the host's later resize does not stretch the view; EmbedViewController sizes that
		// single subview directly.
		controller = new UIViewController ();
		controller.View.AutosizesSubviews = false;
		
		var viewModel = model.ProxiedObject as UIView;
		if (viewModel != null)
			controller.View.AddSubview (viewModel);
	}
	
	UINavigationController nav = null;
	UINavigationController createdNav=  null;
	SimulatedToolbarMetrics toolbar = metrics.BottomBar as SimulatedToolbarMetrics;
	if (metrics.NavigationMetrics != null || toolbar != null) {
		// First, we wrap it in a nav controller if we have toolbar metrics
		// or an actual navigation bar
		if (controller is UINavigationController) {
			nav = (UINavigationController) controller;
		} else if (metrics.NavigationMetrics == null || metrics.NavigationMetrics.ParentNavigationItem == null) {
			nav = new UINavigationController ();
			createdNav = nav;
		} else {
			var navRoot = new UIViewController () { View = new PlaceholderView ("Root", PlaceholderStyle.Default, null, null) };
			var parentNavItem = ((ProxiedUiKitObject) metrics.NavigationMetrics.ParentNavigationItem).ProxiedObject as UINavigationItem;
			
			if (parentNavItem.Title != null)
				navRoot.NavigationItem.Title = parentNavItem.Title;
			
			nav = new UINavigationController (navRoot);
			createdNav = nav;
		}
	}
	
	if (nav != null) {
		var sb = model.Storyboard as Storyboard;
		if (sb != null) {
			var tint = (UIColor) sb.GlobalTintColor;
			if (tint != null && NativeExtensions.ApplicationUsesLegacyUI) {
				if (nav.NavigationBar != null)
					nav.NavigationBar.TintColor = tint;
			}
		}
	}
	
	// Without a set top bar, a navigation controller is kept only for its toolbar and its bar is
	// hidden. The else branch assumes nav is non-null whenever TopBar is set.
	if (!metrics.TopBarSet || metrics.TopBar == null) {
		// iOS 6 looks broken if we don't do this
		if (nav != null)
			nav.NavigationBarHidden = true;
	} else {
		// The translucency default depends on the UI style: translucent unless the legacy UI is in
		// use.
		nav.NavigationBar.Translucent = metrics.TopBar.IsTranslucentWithDefault (!NativeExtensions.ApplicationUsesLegacyUI);
		if (!NativeExtensions.ApplicationUsesLegacyUI) {
			var tintXml = metrics.NavigationMetrics.TintColor;
			if (tintXml != null) {
				// Colors may arrive already parsed as UIColor or as raw XML. Any other type yields
				// null and leaves the bar tint unchanged.
				var tintColor = tintXml as UIColor ?? (!(tintXml is XElement) ? null : TypeParser.ParseColor ((XElement) tintXml));
				if (tintColor != null)
					nav.NavigationBar.TintColor = tintColor;
			}
			
			var barTintXml = metrics.NavigationMetrics.BarTintColor;
			if (barTintXml != null) {
				var barTintColor = barTintXml as UIColor ?? (!(barTintXml is XElement) ? null : TypeParser.ParseColor ((XElement) barTintXml));
				if (barTintColor != null)
					nav.NavigationBar.BarTintColor = barTintColor;
			}

			var titleAttributesXml = metrics.NavigationMetrics.TitleTextAttributes;
			if (titleAttributesXml != null) {
				var titleAttributes = titleAttributesXml as UIStringAttributes ?? (!(titleAttributesXml is XElement) ? null : TypeParser.ParseTextAttributes ((XElement) titleAttributesXml));
				if (titleAttributes != null)
					nav.NavigationBar.TitleTextAttributes = titleAttributes;
			}
		}
		
		var navItem = controller.NavigationItem;
		var titleView = navItem == null ? null : navItem.TitleView;
		if (titleView != null)
			titleView.SetNeedsLayout ();
		
		// The title view is looked up again after SetNeedsLayout, then laid out. Both steps run
		// only when a title view exists.
		navItem = controller.NavigationItem;
		titleView = navItem == null ? null : navItem.TitleView;
		if (titleView != null)
			titleView.LayoutIfNeeded ();
		
		// TopBarFrame is recorded here before embedding and overwritten after embedding with the
		// final bar frame.
		if (vcModel != null)
			vcModel.TopBarFrame = nav.NavigationBar.Frame.ToRectangleF ();
	}
	
	UITabBarController tabBarController = null, createdTabBarController = null;
	if (metrics.TabBarMetrics != null) {
		// Now see if we need to make a TabBarController
		tabBarController = controller as UITabBarController;
		if (tabBarController == null) {
			tabBarController = new UITabBarController ();
			createdTabBarController = tabBarController;
		}
		
		// some APIs can let us determine if tab bar is translucent, non-public and not needed.
		if (!NativeExtensions.ApplicationUsesLegacyUI)
			tabBarController.TabBar.Translucent = metrics.TabBarMetrics.IsTranslucent;
		
		if (vcModel != null)
			vcModel.BottomBarFrame = tabBarController.TabBar.Frame.ToRectangleF ();
	}

	var viewSize = SetDesiredFrame (model, metrics, window);

	EmbedViewController (model, viewSize, controller, createdTabBarController, createdNav, window);

	if (nav != null) {
		var navBarFrame = nav.NavigationBar.Frame;
		if (vcModel != null) {
			vcModel.TopBarFrame = navBarFrame.ToRectangleF ();
			if (vcModel.NavigationItem != null)
				vcModel.NavigationItem.SetFrame (vcModel.TopBarFrame);
		}
	}
	
	if (vcModel != null) {
		// Bottom Bar
		var bottomBarFrame = RectangleF.Empty;
		// A toolbar takes priority over the tab bar, so the bottom bar frame stays empty when both
		// are present.
		if (toolbar == null && metrics.TabBarMetrics != null)
			bottomBarFrame = tabBarController.TabBar.Frame.ToRectangleF ();
		
		// Legacy UI frames are measured below the status bar, so the status bar height is added to
		// Y.
		if (NativeExtensions.ApplicationUsesLegacyUI && bottomBarFrame != RectangleF.Empty)
			bottomBarFrame.Y += (float) NativeExtensions.GetStatusBarFrame (UIApplication.SharedApplication).Height;
		
		vcModel.BottomBarFrame = bottomBarFrame;
	}
}

static RectangleF GetDefaultScreenSize (ProxiedUiKitObject model, out bool renderAsPad)
{
	RectangleF screenSize;
	if (model.Storyboard == null) {
		renderAsPad = UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Pad;
		screenSize = renderAsPad ? iPad : iPhoneStandard;
	} else {
		var runtime = model.Storyboard.TargetRuntime;
		renderAsPad = runtime == DeviceFamily.iPad;
		
		if (renderAsPad) {
			screenSize = iPad;
		} else if (runtime == DeviceFamily.AppleTV) {
			screenSize = appleTV4;
		} else {
			screenSize = iPhoneStandard;
		}
	}
	
	return screenSize;
}

static CGRect GetScreenSize (ProxiedUiKitObject model, SimulatedMetricsContainer metrics, out bool renderAsPad)
{
	var statusBarFrame = NativeExtensions.GetStatusBarFrame (UIApplication.SharedApplication);
	var bottomBarFrame = model is ProxiedViewController ? ((ProxiedViewController) model).BottomBarFrame : RectangleF.Empty;
	var topBarFrame = model is ProxiedViewController ? ((ProxiedViewController) model).TopBarFrame : RectangleF.Empty;
	
	var controller = model.ProxiedObject as UIViewController;
	// Top-bar layout applies only when the bar counts as translucent. Its default is true only for
	// non-legacy UI with a controller extending under the top edge.
	bool wantsTopBarLayout = metrics.TopBar != null && metrics.TopBar.IsTranslucentWithDefault (Xamarin.Designer.NativeExtensions.ApplicationUsesLegacyUI == false &&
	                                                                                            controller != null && controller.EdgesForExtendedLayout.HasFlag (UIRectEdge.Top));
	bool wantsBottomBarLayout = metrics.BottomBar != null && metrics.BottomBar.IsTranslucent;
	bool watchKit = model.IsWatchKitStoryboard;
	
	var screenSize = GetDefaultScreenSize (model, out renderAsPad);
	var doc = model.Storyboard;
	var defaultMetrics = doc == null ? null : doc.DefaultSimulatedMetrics;
	
	var reportedLandscape = metrics.Orientation != null && !metrics.Orientation.IsPortrait;
	
	// A view's own frame is the starting size, and the destination rules below may replace it.
	if (model.ProxiedObject is UIView)
		screenSize = ((UIView) model.ProxiedObject).Frame.ToRectangleF ();
	
	if (metrics.Destination is SimulatedScreenMetrics) {
		var screen = (SimulatedScreenMetrics) metrics.Destination;
		
		switch (screen.Type) {
		case "retina3.5": screenSize = iPhoneStandard; break;
		case "retina4": screenSize = iPhoneLong; break;
		case "retina47": screenSize = iphone47; break;
		case "retina55": screenSize = iphone55; break;
		case "iPad": screenSize = iPad; renderAsPad = true; break;
		default: screenSize = GetDefaultScreenSize (model, out renderAsPad); break;
		}
	} else if (metrics.Destination is SimulatedFreeformSizeMetrics) {
		var freeform = (SimulatedFreeformSizeMetrics) metrics.Destination;
		
		var view = model is ProxiedViewController ? ((ProxiedViewController) model).View : model as ProxiedView;
		
		// A freeform size of zero falls back to the view's frame, adjusted for bars. With a
		// 20-point status bar and a 44-point top bar, both non-translucent, Y moves up 64 and
		// Height grows by 64 plus any opaque bottom bar.
		if (!freeform.Size.IsEmpty) {
			screenSize = new RectangleF (PointF.Empty, freeform.Size);
		} else if (view != null) {
			screenSize = ((UIView) view.ProxiedObject).Frame.ToRectangleF ();

			// Translate a bottom bar placement into the resize
			float offsetVertical = 0;
			if (metrics.TopBarSet && metrics.TopBar != null && !wantsTopBarLayout)
				offsetVertical += (float) statusBarFrame.Height;
			if (!wantsTopBarLayout)
				offsetVertical += topBarFrame.Height;

			screenSize.Y -= offsetVertical;
			
			if (NativeExtensions.ApplicationUsesLegacyUI)
				offsetVertical += bottomBarFrame.Height;
			else if (!wantsBottomBarLayout)
				offsetVertical += bottomBarFrame.Height;
			
			screenSize.Height += offsetVertical;
		}
	} else if (metrics.Destination is SimulatedSplitViewDetailSizeMetrics) {
		// A split-view detail size defers to the document default unless that default is also
		// split-view detail, which avoids endless recursion. Orientation is then taken as already
		// applied.
		if (defaultMetrics != null && !(defaultMetrics.Destination is SimulatedSplitViewDetailSizeMetrics)) {
			screenSize = GetScreenSize (model, defaultMetrics, out renderAsPad).ToRectangleF ();
			reportedLandscape = false;
		} else if (model.TargetRuntime == DeviceFamily.AppleTV) {
			screenSize = appleTVDetail;
		} else {
			screenSize = renderAsPad ? iPad : iPhoneLong;
		}
	} else if (metrics.Destination is SimulatedSplitViewMasterSizeMetrics) {
		if (defaultMetrics != null && !(defaultMetrics.Destination is SimulatedSplitViewMasterSizeMetrics)) {
			screenSize = GetScreenSize (model, defaultMetrics, out renderAsPad).ToRectangleF ();
			// On iPad the master column is 320 points wide at the document's full height.
			if (renderAsPad)
				screenSize.Width = 320;
			reportedLandscape = false;
		} else if (model.IsTVStoryboard) {
			screenSize = appleTVMaster;
		} else {
			// The phone master is 320×568; on iPad the height is 852.
			screenSize = new RectangleF (0, 0, 320f, renderAsPad ? 852f : 568f);
		}
	} else if (metrics.Destination is SimulatedModalPageSheetMetrics) {
		screenSize = iPad;
	} else if (metrics.Destination is SimulatedModalFormSheetMetrics) {
		screenSize = new RectangleF (0, 0, 540f, 620f);
	} else if (UseUIViewFrame (model)) {
		// Hmm. I'm starting to wonder if we should only do this in top-most Views,
		// rather than everywhere. (eg: A storyboard that contains a single-view
		// designed for 9:16 AR shouldn't show up as a 9:16 view when we render... I think).
		screenSize = ((UIView) model.ProxiedObject).Frame.ToRectangleF ();
	} else if (UseSizeClassFrame (model)) {
		screenSize = new RectangleF (PointF.Empty, model.CurrentSizeClass.ToSizeF (watchKit));
	} else {
		screenSize = GetDefaultScreenSize (model, out renderAsPad);
	}
	
	// WatchKit scroll content can be taller than the screen, so the height grows to the content
	// height plus the top inset and never shrinks.
	if (watchKit) {
		UIScrollView scrollView = null;
		if (controller != null) 
			scrollView = controller.View as UIScrollView;
		if (scrollView != null) {
			var height = (float)(scrollView.ContentSize.Height + scrollView.ContentInset.Top);
			screenSize.Height = Math.Max (screenSize.Height, height);
		}
	}
	
	// Landscape swaps width and height, for example 320×568 becomes 568×320. Freeform sizes are
	// given already oriented, so they are not swapped.
	if (reportedLandscape) {
		// These are different if it's not a freeform size
		if (!(metrics.Destination is SimulatedFreeformSizeMetrics))
			screenSize = new RectangleF (screenSize.Location.X, screenSize.Location.Y, screenSize.Height, screenSize.Width);
	}
	
	return (CGRect) screenSize;
}

static bool UseUIViewFrame (ProxiedUiKitObject model)
{
	if (model.Storyboard is Xib) {
		if (!(model.ProxiedObject is UIView))
			return false;

		// If it has parsed simulated metrics, it is a legacy SC Xib.
		return !model.HasSimulatedMetrics;
	}

	// This handles all storyboard sizes and xib/nib sizes that rely on the IB Document Label Frame Size.
	return model.ProxiedObject is UIView;
}

static bool UseSizeClassFrame (ProxiedUiKitObject model)
{
	return model.Storyboard != null && model.Storyboard.UseSizeClasses && !model.IsTVStoryboard;
}

static CGRect SetDesiredFrame (ProxiedUiKitObject model, SimulatedMetricsContainer metrics, UIWindow window)
{
	bool renderAsPad;
	var statusBarFrame = NativeExtensions.GetStatusBarFrame (UIApplication.SharedApplication);
	var screenSize = GetScreenSize (model, metrics, out renderAsPad);
	var viewSize = screenSize;
	
	// If there's no navbar, we need to size down a bit differently
	if (NativeExtensions.ApplicationUsesLegacyUI && !metrics.TopBarSet) {
		viewSize.Y += statusBarFrame.Height;
		viewSize.Height -= statusBarFrame.Height;
	}
	
	if (model is ProxiedViewController) {
		model.SetFrame (screenSize.ToRectangleF ());
	} else {
		model.SetFrame (viewSize.ToRectangleF ());
	}
	
	// This makes the frame bigger than the screen, but we might need it bigger in order to calculate layout.
	if (model.Parent is Scene) {
		var parent = (Scene) model.Parent;
		parent.SetFrame (new RectangleF (parent.Frame.Location, screenSize.Size.ToSizeF ()));
	}
	// The window is resized to the screen, and capture and layout then use this size.
	window.Frame = new CGRect (window.Frame.Location, screenSize.Size);
	return viewSize;
}

static void EmbedViewController (ProxiedUiKitObject vcModel, CGRect viewSize, UIViewController parsedController, UITabBarController tabBarController, UINavigationController navigationController, UIWindow window)
{
	try {
		// Prepare parsed controller
		var pvc = parsedController as UIPageViewController;
		if (pvc != null)
			pvc.Delegate = new TypeInstantiators.PageViewControllerDelegate ();
		
		// Now, embed the parsedController in the appropriate controllers
		// We explicitly DON'T use our wrapped wrappers here because
		// doing so can lead to mayhem.
		if (navigationController != null && tabBarController != null) {
			// parsedView inside navigation inside tabbar inside window
			tabBarController.AddChildViewController (navigationController);
			// The tab bar shows the navigation controller's item, so the parsed controller's item
			// is copied onto it before the push.
			navigationController.TabBarItem = parsedController.TabBarItem;
			
			window.RootViewController = tabBarController;
			window.RootViewController.View.Frame = parsedController.View.Frame;
		
			// Hmm, this seems to cause the navigation bar to render as black, but not when we reassign the
			// TabBarItem... This could all just be a weird rendering bug though. Leaving it be for now.
			navigationController.PushViewController (parsedController, false);
			
		} else if (tabBarController != null) {
			// parsedView inside tabbar inside window
			window.RootViewController = tabBarController;
			window.RootViewController.View.Frame = parsedController.View.Frame;
			
			// HACK: For some reason, we can't set a custom TabBarItem from within AddChildViewController
			var tbi = parsedController.TabBarItem;
			// The original item is stashed, and a blank one is set while adding the child, then
			// restored. Assigning the custom item only after AddChildViewController keeps it from
			// being replaced during the add.
			parsedController.TabBarItem = new UITabBarItem ();
			
			tabBarController.AddChildViewController (parsedController);
			
			parsedController.TabBarItem = tbi;
			
		} else if (navigationController != null) {
			// parsedView inside navigation inside window
			window.RootViewController = navigationController;
			window.RootViewController.View.Frame = parsedController.View.Frame;
			
			// Same thing as the tabbar thing. Same believed fix.
			navigationController.PushViewController (parsedController, false);
			
		} else {
			// parsedView inside window
			var autosize = parsedController.View.AutosizesSubviews;
			var frame = parsedController.View.Frame;
			
			parsedController.View.AutosizesSubviews = false;
			window.RootViewController = parsedController;
			parsedController.View.Frame = frame;
			parsedController.View.AutosizesSubviews = autosize;
		}
		
		// Constrain the size of the view.
		if (!(vcModel.ProxiedObject is UIViewController) && parsedController.View.Subviews.Length == 1) {
			// If we create a default UIViewController above, we create a special case
			// to go around the automatic wrapping (mainly to avoid nested TabBarControllers
			// cropping their children when we're trying to render them).
			// So, we just make the child the right size and don't bother with the deeper
			// frame setting.
			parsedController.View.Subviews[0].Frame = new CGRect (CGPoint.Empty, viewSize.Size);
		} else {
			// Setting the frame to one point larger and then back forces a real frame change, so
			// layout runs even when the root view already has the target frame. Dropping the first
			// assignment can leave the hierarchy unlaid-out when the size did not change.
			window.RootViewController.View.Frame = new CGRect (viewSize.Location, new CGSize (viewSize.Width + 1, viewSize.Height + 1));
			window.RootViewController.View.Frame = viewSize;
		} 
		
		// HACK: If it's a WideNavBarUINavigationController, we need to reset the NavBarFrame using the same magic we use above.
		var wnc = parsedController as UINavigationController;
		if (wnc != null && wnc.NavigationBar != null) {
			var navFrame = wnc.NavigationBar.Frame;
			wnc.NavigationBar.Frame = new CGRect (navFrame.X, navFrame.Y, viewSize.Width, navFrame.Height);
		}
	} catch (Exception ex) {
		vcModel.SetError (ex);
		// On any embedding failure, the error is recorded and embedding is retried with an error
		// placeholder controller in the same containers. If the placeholder also throws, this
		// recurses again without bound.
		EmbedViewController (vcModel, viewSize, new PlaceholderViewController (vcModel.DisplayClassName, PlaceholderStyle.Error | PlaceholderStyle.Inset | PlaceholderStyle.CenterViewController, null, null), tabBarController, navigationController, window);
	}
}

} // class Renderer
} // namespace
