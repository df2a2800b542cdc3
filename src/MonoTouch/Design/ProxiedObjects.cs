using System;
using System.Collections.Generic;
using System.Drawing;
using CoreGraphics;
using UIKit;
using Xamarin.Designer;

namespace MonoTouch.Design {
	/// <summary>
	/// A designed object and the live UIKit object, the proxied object, that shows it.
	/// </summary>
	public class ProxiedUiKitObject : VisualObject {
		public object ProxiedObject { get; set; }
		public string CustomClass { get; set; }
		public string DisplayClassName => CustomClass ?? ProxiedObject?.GetType ().Name;
		public Document Storyboard { get; set; }
		public DeviceFamily TargetRuntime => Storyboard == null ? DeviceFamily.iPhone : Storyboard.TargetRuntime;
		public bool IsWatchKitStoryboard => TargetRuntime == DeviceFamily.Watch;
		public bool IsTVStoryboard => TargetRuntime == DeviceFamily.AppleTV;
		public bool HasSimulatedMetrics { get; set; }
		public SizeClass CurrentSizeClass { get; set; }

		/// <summary>
		/// Sets the frame of the proxied view too, or of a proxied controller's view.
		/// </summary>
		public override void SetFrame (RectangleF frame)
		{
			base.SetFrame (frame);
			var view = ProxiedObject is UIViewController controller ? controller.View : ProxiedObject as UIView;
			if (view != null)
				view.Frame = (CGRect) frame;
		}
	}

	public class ProxiedView : ProxiedUiKitObject {
		public List<ProxiedView> Subviews { get; } = new List<ProxiedView> ();
	}

	public class ProxiedViewController : ProxiedUiKitObject {
		public ProxiedView View { get; set; }
		public ProxiedUiKitObject NavigationItem { get; set; }
		public RectangleF TopBarFrame { get; set; }
		public RectangleF BottomBarFrame { get; set; }
	}

	public class ProxiedWKInterfaceController : ProxiedViewController {
		public List<ProxiedView> Subviews { get; } = new List<ProxiedView> ();
	}

	public class ProxiedWKInterfaceImage : ProxiedView {
	}

	public class ProxiedWKInterfaceGroup : ProxiedView {
	}

	public class ProxiedWKInterfacePicker : ProxiedView {
	}

	public class ProxiedWKInterfaceActivityRing : ProxiedView {
	}

	public class ProxiedWKInterfaceTableRow : ProxiedView {
		public ProxiedWKInterfaceGroup Group { get; set; }
	}

	/// <summary>
	/// An exception thrown by the designed app's own code.
	/// </summary>
	public class ProxiedException : Exception {
		public ProxiedException (Exception innerException) : base (innerException.Message, innerException)
		{
		}
	}
}
