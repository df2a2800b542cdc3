using System;
using UIKit;

namespace MonoTouch.Design {
	/// <summary>
	/// Manages the way fonts should be displayed given the target device and version of iOS.
	/// </summary>
	public static class UIFonts {

		public static nfloat SystemFontSize {
			get 
            { 
                // This value is fixed and does not depend on the device or the OS version.
                return 29;
            }
		}
	}
}
