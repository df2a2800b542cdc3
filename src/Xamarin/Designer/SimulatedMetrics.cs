using System.Drawing;

namespace Xamarin.Designer {
	public class SimulatedMetricsContainer {
		SimulatedBarMetrics topBar;

		public SimulatedBarMetrics StatusBar { get; set; }

		/// <summary>
		/// Setting the top bar, even to none, marks it as given in TopBarSet.
		/// </summary>
		public SimulatedBarMetrics TopBar {
			get { return topBar; }
			set { topBar = value; TopBarSet = true; }
		}

		public bool TopBarSet { get; private set; }
		public SimulatedBarMetrics BottomBar { get; set; }
		public SimulatedNavigationMetrics NavigationMetrics { get; set; }
		public SimulatedBarMetrics TabBarMetrics { get; set; }
		public SimulatedOrientationMetrics Orientation { get; set; }
		public SimulatedDestinationMetrics Destination { get; set; }
	}

	public class SimulatedBarMetrics {
		/// <summary>
		/// Null while the document leaves translucency unset.
		/// </summary>
		public bool? Translucent { get; set; }

		public bool IsTranslucent => Translucent ?? true;

		public bool IsTranslucentWithDefault (bool defaultValue)
		{
			return Translucent ?? defaultValue;
		}
	}

	public class SimulatedToolbarMetrics : SimulatedBarMetrics {
	}

	/// <summary>
	/// Each colour and the title attributes are either parsed UIKit values or the Interface Builder XML for them.
	/// </summary>
	public class SimulatedNavigationMetrics {
		public VisualObject ParentNavigationItem { get; set; }
		public object TintColor { get; set; }
		public object BarTintColor { get; set; }
		public object TitleTextAttributes { get; set; }
	}

	public class SimulatedOrientationMetrics {
		public bool IsPortrait { get; set; } = true;
	}

	public abstract class SimulatedDestinationMetrics {
	}

	public class SimulatedScreenMetrics : SimulatedDestinationMetrics {
		/// <summary>
		/// "retina3.5", "retina4", "retina47", "retina55" or "iPad".
		/// </summary>
		public string Type { get; set; }
	}

	public class SimulatedFreeformSizeMetrics : SimulatedDestinationMetrics {
		public SizeF Size { get; set; }
	}

	public class SimulatedSplitViewDetailSizeMetrics : SimulatedDestinationMetrics {
	}

	public class SimulatedSplitViewMasterSizeMetrics : SimulatedDestinationMetrics {
	}

	public class SimulatedModalPageSheetMetrics : SimulatedDestinationMetrics {
	}

	public class SimulatedModalFormSheetMetrics : SimulatedDestinationMetrics {
	}
}
