/*
 * Tests Renderer.Render, which draws a window or a single view into a PNG kept on the model's
 * RenderedImage; SkiaSharp decodes it here so pixel colours can be checked. RenderController runs
 * the full order a controller needs, Preflight, then ApplyMetrics, then Render, on a white view
 * holding a red square. RenderView renders one view without a window after copying the view's
 * frame to the model. Pixel coordinates are point coordinates doubled, since the PNG is twice the
 * point size.
 */
using System;
using CoreGraphics;
using MonoTouch.Design;
using MonoTouch.Design.Server;
using SkiaSharp;
using UIKit;
using Xamarin.Designer;
using Xunit;

namespace Tests {
	public class RenderTests {
		static readonly SKColor Red = new SKColor (255, 0, 0);

		class Throwing : UIView {
			public override void Draw (CGRect rect) => throw new InvalidOperationException ("draw");
		}

		// Renders a controller whose view holds a red square at (10, 100), on a retina4 screen with bars.
		static SKBitmap RenderController (SimulatedMetricsContainer metrics, UIWindow above = null)
		{
			// Hides windows left by earlier tests so they cannot cover the output; the window
			// above is shown again after the new window is made, so it is visible when Render
			// starts.
			foreach (var old in UIApplication.SharedApplication.Windows)
				old.Hidden = true;
			var window = new UIWindow (new CGRect (0, 0, 10, 10));
			if (above != null)
				above.Hidden = false;
			var view = new UIView { BackgroundColor = UIColor.FromWhiteAlpha (1, 1) };
			view.AddSubview (new UIView (new CGRect (10, 100, 50, 50)) { BackgroundColor = UIColor.FromRGBA (1, 0, 0, 1) });
			var controller = new UIViewController { View = view };
			var model = new ProxiedViewController { ProxiedObject = controller, View = new ProxiedView { ProxiedObject = view } };
			// Any navigation, tab bar and destination metrics passed in are overwritten, so
			// callers choose only the top and status bars.
			metrics.NavigationMetrics = new SimulatedNavigationMetrics ();
			metrics.TabBarMetrics = new SimulatedBarMetrics ();
			metrics.Destination = new SimulatedScreenMetrics { Type = "retina4" };
			Renderer.Preflight (model);
			Renderer.ApplyMetrics (metrics, window, model, controller);
			Renderer.Render (metrics, window, model, controller);
			Assert.Null (model.Error);
			return SKBitmap.Decode (model.RenderedImage);
		}

		static SKBitmap RenderView (UIView view, VisualObject visual = null)
		{
			visual = visual ?? new ProxiedView ();
			// Render reads the size from the model, so the frame is copied over first; when no
			// image is made, null is returned.
			visual.SetFrame (view.Frame.ToRectangleF ());
			Renderer.Render (new SimulatedMetricsContainer (), null, visual, view);
			return visual.RenderedImage == null ? null : SKBitmap.Decode (visual.RenderedImage);
		}

		[Fact]
		public void RendersAControllerToAPngOfTwicePointSize ()
		{
			var png = RenderController (new SimulatedMetricsContainer { TopBar = new SimulatedBarMetrics () });
			Assert.Equal (640, png.Width);
			Assert.Equal (1136, png.Height);
			// Pixel (40, 220) is point (20, 110), inside the square at (10, 100) with side 50;
			// pixel (40, 1120) is point (20, 560) near the bottom, where red must not appear.
			Assert.Equal (Red, png.GetPixel (40, 220));
			Assert.NotEqual (Red, png.GetPixel (40, 1120));
		}

		[Fact]
		public void HigherWindowsAreHiddenAndTheStatusBarDrawnOnlyWhenMetricsHaveIt ()
		{
			var above = new UIWindow (new CGRect (0, 0, 320, 568)) { WindowLevel = 1, BackgroundColor = UIColor.FromRGBA (0, 0, 1, 1) };
			var png = RenderController (new SimulatedMetricsContainer (), above);
			// Render hides the higher-level blue window so the red square shows, and without
			// status bar metrics the pixel at point (100, 5) is not black.
			Assert.True (above.Hidden);
			Assert.Equal (Red, png.GetPixel (40, 220));
			Assert.NotEqual (SKColors.Black, png.GetPixel (200, 10));

			png = RenderController (new SimulatedMetricsContainer { StatusBar = new SimulatedBarMetrics () });
			Assert.Equal (SKColors.Black, png.GetPixel (200, 10));
		}

		[Fact]
		public void ATransparentViewShowsOnlyOnTheLayerPath ()
		{
			var view = new UIView (new CGRect (0, 0, 20, 20)) { BackgroundColor = UIColor.FromRGBA (1, 0, 0, 1), Alpha = 0 };
			Assert.Equal (SKColors.Empty, RenderView (view).GetPixel (5, 5));
			// With AtLeastiOS7 off, the zero-alpha view renders red and its Alpha reads back as 0
			// afterwards; the flag is restored in finally.
			ServerParser.AtLeastiOS7 = false;
			try {
				Assert.Equal (Red, RenderView (view).GetPixel (5, 5));
				Assert.Equal ((nfloat) 0, view.Alpha);
			} finally {
				ServerParser.AtLeastiOS7 = true;
			}
		}

		[Fact]
		public void NothingIsDrawnForAnEmptySizeAndDrawErrorsAreRecordedOnce ()
		{
			var empty = new ProxiedView ();
			// No image is made for a model whose frame is empty, even with a window and a status
			// bar.
			Renderer.Render (new SimulatedMetricsContainer { StatusBar = new SimulatedBarMetrics () }, new UIWindow (new CGRect (0, 0, 10, 10)), empty, new UIViewController ());
			Assert.Null (empty.RenderedImage);

			var visual = new ProxiedView ();
			// An exception from Draw still yields an image and sets Error.
			Assert.NotNull (RenderView (new Throwing { Frame = new CGRect (0, 0, 20, 20) }, visual));
			Assert.Equal ("draw", visual.Error.Message);

			var first = new Exception ("first");
			// An error that is already set stays in place when a later render throws again.
			visual.SetError (first);
			RenderView (new Throwing { Frame = new CGRect (0, 0, 20, 20) }, visual);
			Assert.Same (first, visual.Error);
		}
	}
}
