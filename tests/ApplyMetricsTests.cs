/*
 * Tests Renderer.ApplyMetrics, which takes simulated metrics and a model wrapping a controller or
 * a view, embeds the proxied object into the given window, and writes the computed frame and bar
 * frames back onto the model. The helpers build a controller model on a fresh Storyboard, apply
 * the metrics to a small window and read the size from the model, so each test changes only the
 * metrics or the document it checks. One test flips the static ApplicationUsesLegacyUI flag and
 * restores it in a finally block, because other tests read the same flag.
 */
using System;
using System.Drawing;
using System.Xml.Linq;
using CoreGraphics;
using MonoTouch.Design;
using MonoTouch.Design.Server;
using UIKit;
using Xamarin.Designer;
using Xunit;

namespace Tests {
	public class ApplyMetricsTests {
		static SimulatedScreenMetrics Screen (string type) => new SimulatedScreenMetrics { Type = type };

		static ProxiedViewController Controller (UIViewController controller = null, Document document = null)
		{
			// Null arguments fall back to a new controller and an empty Storyboard; the Storyboard
			// is the document whose defaults the split-view and no-destination cases read.
			return new ProxiedViewController { ProxiedObject = controller ?? new UIViewController (), Storyboard = document ?? new Storyboard () };
		}

		static UIWindow Apply (SimulatedMetricsContainer metrics, ProxiedUiKitObject model)
		{
			// The window starts at 10 by 10 so the embedding test can show that ApplyMetrics
			// resizes it to the destination screen, which a full-size start could not show.
			var window = new UIWindow (new CGRect (0, 0, 10, 10));
			Renderer.ApplyMetrics (metrics, window, model, model.ProxiedObject);
			return window;
		}

		static SizeF Size (SimulatedMetricsContainer metrics, ProxiedUiKitObject model = null)
		{
			model = model ?? Controller ();
			Apply (metrics, model);
			// The size comes from the model rather than the native view, since ApplyMetrics
			// records its computed frame there.
			return model.Frame.Size;
		}

		[Fact]
		public void EmbedsAControllerInNavigationAndTabBarsOnARetina4Screen ()
		{
			var model = Controller ();
			var controller = (UIViewController) model.ProxiedObject;
			var window = Apply (new SimulatedMetricsContainer {
				TopBar = new SimulatedBarMetrics (),
				NavigationMetrics = new SimulatedNavigationMetrics (),
				TabBarMetrics = new SimulatedBarMetrics (),
				Destination = Screen ("retina4"),
			}, model);

			Assert.Equal (new RectangleF (0, 0, 320, 568), model.Frame);
			Assert.Equal (new CGSize (320, 568), window.Frame.Size);
			// The expected nesting is tab bar controller, then navigation controller, then the
			// model's controller as the navigation root; the window being the view's third
			// superview confirms the view really sits in that hierarchy.
			var tabs = Assert.IsType<UITabBarController> (window.RootViewController);
			var nav = Assert.IsType<UINavigationController> (tabs.ChildViewControllers [0]);
			Assert.Same (controller, nav.ChildViewControllers [0]);
			Assert.Same (window, controller.View.Superview.Superview.Superview);
			Assert.Equal (new RectangleF (0, 20, 320, 44), model.TopBarFrame);
			// The tab bar frame sits at the bottom: the 568 screen height minus the 49 bar height
			// gives the 519 origin.
			Assert.Equal (new RectangleF (0, 519, 320, 49), model.BottomBarFrame);
			Assert.False (nav.NavigationBarHidden);
		}

		/// <summary>
		/// An unrecognised type falls back to the same 320 by 480 as retina3.5.
		/// </summary>
		[Theory]
		[InlineData ("retina3.5", 320, 480)]
		[InlineData ("retina47", 375, 667)]
		[InlineData ("retina55", 414, 736)]
		[InlineData ("iPad", 768, 1024)]
		[InlineData ("unknown", 320, 480)]
		public void ScreensHaveTheirSize (string type, float width, float height)
		{
			Assert.Equal (new SizeF (width, height), Size (new SimulatedMetricsContainer { Destination = Screen (type) }));
		}

		[Fact]
		public void OtherDestinationsAndDefaultsGiveTheirSize ()
		{
			var landscape = new SimulatedOrientationMetrics { IsPortrait = false };
			// Landscape swaps retina4's 320 by 568 into 568 by 320, while a freeform size is used
			// as given even in landscape.
			Assert.Equal (new SizeF (568, 320), Size (new SimulatedMetricsContainer { Destination = Screen ("retina4"), Orientation = landscape }));
			Assert.Equal (new SizeF (300, 200), Size (new SimulatedMetricsContainer { Destination = new SimulatedFreeformSizeMetrics { Size = new SizeF (300, 200) }, Orientation = landscape }));
			// Page sheets take the full 768 by 1024 portrait size, and form sheets a fixed 540 by
			// 620.
			Assert.Equal (new SizeF (768, 1024), Size (new SimulatedMetricsContainer { Destination = new SimulatedModalPageSheetMetrics () }));
			Assert.Equal (new SizeF (540, 620), Size (new SimulatedMetricsContainer { Destination = new SimulatedModalFormSheetMetrics () }));

			// Split views defer once to the document's default, which is not turned again.
			var detail = new SimulatedMetricsContainer { Destination = new SimulatedSplitViewDetailSizeMetrics (), Orientation = landscape };
			Assert.Equal (new SizeF (568, 320), Size (detail));
			var phone = new Storyboard { DefaultSimulatedMetrics = new SimulatedMetricsContainer { Destination = Screen ("retina47") } };
			Assert.Equal (new SizeF (375, 667), Size (detail, Controller (document: phone)));
			var pad = new Storyboard { DefaultSimulatedMetrics = new SimulatedMetricsContainer { Destination = Screen ("iPad") } };
			// A master pane keeps a width of 320 but takes the 1024 height of the iPad default.
			Assert.Equal (new SizeF (320, 1024), Size (new SimulatedMetricsContainer { Destination = new SimulatedSplitViewMasterSizeMetrics () }, Controller (document: pad)));

			// Without a destination: the view's own frame, then the size-class canvas, then the device's screen.
			var view = new ProxiedView { ProxiedObject = new UIView (new CGRect (0, 0, 200, 100)), Storyboard = new Xib () };
			// In a Xib document the view's own 200 by 100 frame wins.
			Assert.Equal (new SizeF (200, 100), Size (new SimulatedMetricsContainer (), view));
			var sizeClasses = Controller (document: new Storyboard { UseSizeClasses = true });
			sizeClasses.CurrentSizeClass = new SizeClass { Width = SizeClassValue.Compact, Height = SizeClassValue.Regular };
			// Compact width with regular height gives a 400 by 800 canvas.
			Assert.Equal (new SizeF (400, 800), Size (new SimulatedMetricsContainer (), sizeClasses));
			// Without size classes or a view frame, an iPad target runtime gives the iPad screen.
			Assert.Equal (new SizeF (768, 1024), Size (new SimulatedMetricsContainer (), Controller (document: new Storyboard { TargetRuntime = DeviceFamily.iPad })));
		}

		[Fact]
		public void AnEmptyFreeformSizeGrowsTheViewByOpaqueBars ()
		{
			var model = Controller ();
			// The view starts 64 points down with a height of 400.
			model.View = new ProxiedView { ProxiedObject = new UIView (new CGRect (0, 64, 320, 400)) };
			var scene = new Scene ();
			model.Parent = scene;
			var metrics = new SimulatedMetricsContainer {
				TopBar = new SimulatedBarMetrics { Translucent = false },
				NavigationMetrics = new SimulatedNavigationMetrics (),
				Destination = new SimulatedFreeformSizeMetrics (),
			};
			Apply (metrics, model);
			// An empty freeform size grows the frame to 400 plus 64, which is 464, and the parent
			// scene's frame takes the same size.
			Assert.Equal (new RectangleF (0, 0, 320, 464), model.Frame);
			Assert.Equal (new SizeF (320, 464), scene.Frame.Size);
		}

		[Fact]
		public void ATopBarTakesTranslucencyAndParsedColoursUnlessTheUIIsLegacy ()
		{
			// Colours are XML elements that get parsed into UIColor, written either as red, green,
			// blue and alpha or as white and alpha; the text attributes element carries both a
			// colour and a font size.
			var metrics = new SimulatedMetricsContainer {
				TopBar = new SimulatedBarMetrics { Translucent = false },
				NavigationMetrics = new SimulatedNavigationMetrics {
					TintColor = XElement.Parse ("<color red='1' green='0' blue='0' alpha='1'/>"),
					BarTintColor = XElement.Parse ("<color white='0.5' alpha='1'/>"),
					TitleTextAttributes = XElement.Parse ("<textAttributes><color key='textColor' white='0' alpha='1'/><fontDescription pointSize='17'/></textAttributes>"),
				},
			};
			var nav = (UINavigationController) Apply (metrics, Controller ()).RootViewController;
			Assert.False (nav.NavigationBar.Translucent);
			// Separately created colours are compared through Comparers.UIColor, which matches
			// them by channel values.
			Assert.True (Comparers.UIColor.Equals (UIColor.FromRGBA (1, 0, 0, 1), nav.NavigationBar.TintColor));
			Assert.True (Comparers.UIColor.Equals (UIColor.FromWhiteAlpha (0.5f, 1), nav.NavigationBar.BarTintColor));
			Assert.Equal ((nfloat) 17, nav.NavigationBar.TitleTextAttributes.Font.PointSize);
			Assert.True (Comparers.UIColor.Equals (UIColor.FromWhiteAlpha (0, 1), nav.NavigationBar.TitleTextAttributes.ForegroundColor));

			// With legacy UI on, the tint and the title attributes are left unset, so both read
			// back as null.
			Xamarin.Designer.NativeExtensions.ApplicationUsesLegacyUI = true;
			try {
				nav = (UINavigationController) Apply (metrics, Controller ()).RootViewController;
				Assert.Null (nav.NavigationBar.TintColor);
				Assert.Null (nav.NavigationBar.TitleTextAttributes);
			} finally {
				// This runs in finally, so a failed assertion cannot leave the static flag on for
				// later tests.
				Xamarin.Designer.NativeExtensions.ApplicationUsesLegacyUI = false;
			}
		}

		[Fact]
		public void AParentNavigationItemGivesAPlaceholderRootWithItsTitle ()
		{
			var parent = new ProxiedUiKitObject { ProxiedObject = new UINavigationItem { Title = "Parent" } };
			var model = Controller ();
			var window = Apply (new SimulatedMetricsContainer { TopBar = new SimulatedBarMetrics (), NavigationMetrics = new SimulatedNavigationMetrics { ParentNavigationItem = parent } }, model);
			var nav = (UINavigationController) window.RootViewController;
			// The navigation stack gets two entries: a placeholder root named Root that carries
			// the parent item's title, then the model's own controller.
			var root = nav.ChildViewControllers [0];
			Assert.Equal ("Root", Assert.IsType<PlaceholderView> (root.View).Name);
			Assert.Equal ("Parent", root.NavigationItem.Title);
			Assert.Same (model.ProxiedObject, nav.ChildViewControllers [1]);
		}

		[Fact]
		public void AToolbarWithoutTopBarHidesTheNavigationBarAndLeavesNoBottomBarFrame ()
		{
			var model = Controller ();
			// With a toolbar as the bottom bar and tab bar metrics, the navigation controller is
			// still created inside the tab bar controller. It is hidden because there is no top
			// bar, and no bottom bar frame is recorded.
			var window = Apply (new SimulatedMetricsContainer { BottomBar = new SimulatedToolbarMetrics (), TabBarMetrics = new SimulatedBarMetrics () }, model);
			var nav = (UINavigationController) ((UITabBarController) window.RootViewController).ChildViewControllers [0];
			Assert.True (nav.NavigationBarHidden);
			Assert.Equal (RectangleF.Empty, model.BottomBarFrame);
		}

		[Fact]
		public void AViewWithoutControllerIsHostedAndSizedItself ()
		{
			var view = new UIView (new CGRect (0, 0, 200, 100));
			var window = Apply (new SimulatedMetricsContainer { Destination = Screen ("retina4") }, new ProxiedView { ProxiedObject = view });
			// A bare view becomes the only subview of the root controller's view and is resized to
			// the full retina4 screen.
			Assert.Equal (new UIView [] { view }, window.RootViewController.View.Subviews);
			Assert.Equal (new CGRect (0, 0, 320, 568), view.Frame);
		}

		/// <summary>
		/// The TabBarItem getter throws and the setter ignores its value, so reading the tab item
		/// during tab bar embedding fails.
		/// </summary>
		class BrokenTabItem : UIViewController {
			public override UITabBarItem TabBarItem { get => throw new InvalidOperationException ("tab"); set { } }
		}

		[Fact]
		public void AFailedEmbeddingRecordsTheErrorAndEmbedsAPlaceholder ()
		{
			var model = Controller (new BrokenTabItem ());
			var window = Apply (new SimulatedMetricsContainer { TabBarMetrics = new SimulatedBarMetrics () }, model);
			// The thrown message is kept on the model's Error, and the tab bar controller holds a
			// PlaceholderViewController instead of the broken controller.
			Assert.Equal ("tab", model.Error.Message);
			Assert.IsType<PlaceholderViewController> (((UITabBarController) window.RootViewController).ChildViewControllers [0]);
		}
	}
}
