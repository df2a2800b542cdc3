// Stand-in for iOS (CoreAnimation): a view's layer renders that view's tree, and a flush lays out what
// waits for layout in the application's windows.
using CoreGraphics;
using UIKit;

namespace CoreAnimation {
	public class CALayer {
		readonly UIView view;

		internal CALayer (UIView view)
		{
			this.view = view;
		}

		public void RenderInContext (CGContext ctx)
		{
			if (ctx != null)
				view.Render (ctx);
		}
	}

	public static class CATransaction {
		public static void Flush ()
		{
			foreach (var window in UIApplication.SharedApplication.Windows)
				window.LayoutIfNeeded ();
		}
	}
}
