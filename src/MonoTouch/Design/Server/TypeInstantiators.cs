using UIKit;

namespace MonoTouch.Design.Server {
	public static class TypeInstantiators {
		/// <summary>
		/// The delegate of a designed page view controller, which leaves every choice to UIKit.
		/// </summary>
		public class PageViewControllerDelegate : UIPageViewControllerDelegate {
		}
	}
}
