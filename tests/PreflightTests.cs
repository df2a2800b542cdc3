/*
 * Tests Renderer.Preflight, which walks a model tree of proxied views, lays out and draws each
 * sized view into an image context, calls AwakeFromNib for views with a custom class, and gives
 * empty image views placeholder images. Probe records each call it receives, and Model wraps
 * native views into ProxiedView trees with Parent links and Subviews both set. Errors from
 * awakening or drawing are stored on the model instead of escaping Preflight, and a view that
 * fails to draw is swapped for a PlaceholderView in its superview.
 */
using System;
using System.Collections.Generic;
using CoreGraphics;
using MonoTouch.Design;
using MonoTouch.Design.Server;
using UIKit;
using Xamarin.Designer;
using Xunit;

namespace Tests {
	public class PreflightTests {
		// Records what preflight does to it, into a log that views can share.
		class Probe : UIView {
			/// <summary>
			/// Parent and child probes share this list, so the order of Draw calls across views can
			/// be checked.
			/// </summary>
			public readonly List<Probe> Log;
			public int Awakened, Laid;
			public CGSize? ContextSize;
			public bool ThrowOnAwake, ThrowOnDraw;

			public Probe (List<Probe> log = null) : base (new CGRect (0, 0, 40, 30))
			{
				Log = log ?? new List<Probe> ();
			}

			public override void AwakeFromNib ()
			{
				Awakened++;
				if (ThrowOnAwake)
					throw new InvalidOperationException ("awake");
			}

			public override void LayoutSubviews () => Laid++;

			public override void Draw (CGRect rect)
			{
				Log.Add (this);
				// Records the size of the image context that is active during Draw, or null when
				// there is none.
				ContextSize = UIGraphics.GetImageFromCurrentImageContext ()?.Size;
				if (ThrowOnDraw)
					throw new InvalidOperationException ("draw");
			}
		}

		/// <summary>
		/// Sets Parent and adds each child to Subviews, because preflight walks the model tree
		/// rather than the native subviews.
		/// </summary>
		static T Model<T> (object proxied, params ProxiedView [] subviews) where T : ProxiedView, new ()
		{
			var model = new T { ProxiedObject = proxied };
			foreach (var subview in subviews) {
				subview.Parent = model;
				model.Subviews.Add (subview);
			}
			return model;
		}

		static ProxiedView Model (object proxied, params ProxiedView [] subviews) => Model<ProxiedView> (proxied, subviews);

		[Fact]
		public void PreflightsAControllersViewChildrenFirst ()
		{
			var log = new List<Probe> ();
			var parent = new Probe (log) { Frame = new CGRect (0, 0, 100, 200) };
			var child = new Probe (log);
			var image = new UIImageView { Frame = new CGRect (0, 0, 50, 60) };
			parent.AddSubview (child);
			parent.AddSubview (image);
			var vc = new ProxiedViewController { ProxiedObject = new UIViewController { View = parent }, View = Model (parent, Model (child), Model (image)) };

			Renderer.Preflight (vc);

			// The child draws before its parent, and the parent draws into a context of its own
			// 100 by 200 size. The image view gets a placeholder image the size of its 50 by 60
			// frame.
			Assert.Equal (new [] { child, parent }, log);
			Assert.True (parent.Laid > 0 && child.Laid > 0);
			Assert.Equal (new CGSize (100, 200), parent.ContextSize);
			Assert.Equal (new CGSize (50, 60), image.Image.Size);
			Assert.Null (vc.Error);
		}

		[Fact]
		public void AwakensOnlyCustomClassesAndRecordsWhatAwakeFromNibThrows ()
		{
			var plain = new Probe ();
			Renderer.Preflight (Model (plain));
			// Without a CustomClass, AwakeFromNib is not called.
			Assert.Equal (0, plain.Awakened);

			var custom = new Probe { ThrowOnAwake = true };
			var model = Model (custom);
			model.CustomClass = "Probe";
			Renderer.Preflight (model);
			Assert.Equal (1, custom.Awakened);
			// An exception from AwakeFromNib is stored as a ProxiedException, and the view is
			// still drawn once afterwards.
			Assert.IsType<ProxiedException> (model.Error);
			Assert.Single (custom.Log);
		}

		[Fact]
		public void AViewWithoutSizeIsLaidOutButNotDrawn ()
		{
			// A zero width with a nonzero height is enough to skip drawing, though layout still
			// runs.
			var view = new Probe { Frame = new CGRect (0, 0, 0, 30) };
			Renderer.Preflight (Model (view));
			Assert.True (view.Laid > 0);
			Assert.Empty (view.Log);
		}

		[Fact]
		public void OnlyImageViewsWithoutAnImageGetAPlaceholder ()
		{
			var designer = new DesignerImageView { Frame = new CGRect (0, 0, 10, 10) };
			var image = ImageResourceManager.DrawPlaceholder (new CGSize (5, 5));
			var withImage = new UIImageView { Frame = new CGRect (0, 0, 10, 10), Image = image };
			Renderer.Preflight (Model (designer));
			Renderer.Preflight (Model (withImage));
			// A DesignerImageView stays without an image, and an image view that already has one
			// keeps the same instance.
			Assert.Null (designer.Image);
			Assert.Same (image, withImage.Image);
		}

		[Fact]
		public void WatchKitPlaceholdersGoOnImagesAndEmptyElements ()
		{
			var watch = new Storyboard { TargetRuntime = DeviceFamily.Watch };
			// Builds a fresh 20 by 20 image view for each model on a Watch storyboard and reports
			// whether preflight gave it an image.
			bool GetsPlaceholder (ProxiedView model)
			{
				var view = new UIImageView { Frame = new CGRect (0, 0, 20, 20) };
				model.ProxiedObject = view;
				model.Storyboard = watch;
				Renderer.Preflight (model);
				return view.Image != null;
			}

			Assert.True (GetsPlaceholder (new ProxiedWKInterfaceImage ()));
			Assert.False (GetsPlaceholder (new ProxiedView ()));
			Assert.True (GetsPlaceholder (new ProxiedWKInterfaceGroup ()));
			// A group with a subview is not empty, so it gets none.
			Assert.False (GetsPlaceholder (Model<ProxiedWKInterfaceGroup> (null, new ProxiedView ())));
			Assert.True (GetsPlaceholder (new ProxiedWKInterfacePicker ()));
			Assert.True (GetsPlaceholder (new ProxiedWKInterfaceActivityRing ()));

			var row = new ProxiedWKInterfaceTableRow { Group = new ProxiedWKInterfaceGroup () };
			// A plain view inside a table row gets one only while the row's group has no subviews.
			Assert.True (GetsPlaceholder (new ProxiedView { Parent = row }));
			row.Group.Subviews.Add (new ProxiedView ());
			Assert.False (GetsPlaceholder (new ProxiedView { Parent = row }));
		}

		[Fact]
		public void AViewThatThrowsInDrawIsReplacedByAnErrorPlaceholder ()
		{
			var superview = new UIView ();
			var before = new UIView ();
			var view = new Probe { ThrowOnDraw = true };
			superview.AddSubview (before);
			superview.AddSubview (view);
			var model = Model (view);

			// On the second pass the placeholder has replaced the probe, so Draw on the probe runs
			// only once.
			Renderer.Preflight (model);
			Renderer.Preflight (model);

			Assert.Equal ("draw", model.Error.Message);
			var placeholder = Assert.IsType<PlaceholderView> (model.ProxiedObject);
			// The placeholder takes the probe's place among its siblings and the probe's frame.
			Assert.Equal (new UIView [] { before, placeholder }, superview.Subviews);
			Assert.Equal (view.Frame, placeholder.Frame);
			Assert.Single (view.Log);
		}

		[Fact]
		public void AWatchKitControllerIsAwakenedOnce ()
		{
			var view = new Probe ();
			var vc = new ProxiedWKInterfaceController {
				ProxiedObject = new AwakeCounter { View = view },
				CustomClass = "Probe",
				Storyboard = new Storyboard { TargetRuntime = DeviceFamily.Watch },
			};

			// The controller's AwakeFromNib must run exactly once, and its view must be drawn
			// once.
			Renderer.Preflight (vc);

			Assert.Equal (1, ((AwakeCounter) vc.ProxiedObject).Awakened);
			Assert.Single (view.Log);
		}

		class AwakeCounter : UIViewController {
			public int Awakened;

			public override void AwakeFromNib () => Awakened++;
		}
	}
}
