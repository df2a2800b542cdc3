/*
 * Describes the document being designed and the screen sizes it can target. Each DeviceTrait holds
 * one screen's point size, and SizeClass turns a width and height size class into a canvas size in
 * points. The document classes only carry settings, and ToSizeF is the only computation here.
 */
using System.Drawing;

namespace Xamarin.Designer {
	/// <summary>
	/// iPhone is the zero member, so a Document whose TargetRuntime is never set targets iPhone.
	/// </summary>
	public enum DeviceFamily { iPhone, iPad, Watch, AppleTV }

	/// <summary>
	/// A storyboard or xib being designed.
	/// </summary>
	public abstract class Document {
		public DeviceFamily TargetRuntime { get; set; }
		public SimulatedMetricsContainer DefaultSimulatedMetrics { get; set; }
		public bool UseSizeClasses { get; set; }
	}

	public class Storyboard : Document {
		public object GlobalTintColor { get; set; }
	}

	public class Xib : Document {
	}

	public class DeviceTrait {
		public static readonly DeviceTrait IPhone35 = new DeviceTrait (320, 480);
		public static readonly DeviceTrait IPhoneRetina4 = new DeviceTrait (320, 568);
		public static readonly DeviceTrait IPhoneRetina47 = new DeviceTrait (375, 667);
		public static readonly DeviceTrait IPhoneRetina55 = new DeviceTrait (414, 736);
		public static readonly DeviceTrait IPadOriginal = new DeviceTrait (768, 1024);
		public static readonly DeviceTrait AppleTV1080p = new DeviceTrait (1920, 1080);

		/// <summary>
		/// Because the constructor is private, the static fields above are the only traits.
		/// </summary>
		DeviceTrait (float width, float height)
		{
			Resolution = new DeviceResolution (new SizeF (width, height));
		}

		public DeviceResolution Resolution { get; }
	}

	public class DeviceResolution {
		public DeviceResolution (SizeF pointSize)
		{
			PointSize = pointSize;
		}

		public SizeF PointSize { get; }
	}

	/// <summary>
	/// Any is the zero member, so a default SizeClass is Any by Any, and ToSizeF gives 600 by 600
	/// for it.
	/// </summary>
	public enum SizeClassValue { Any, Compact, Regular }

	public struct SizeClass {
		public SizeClassValue Width { get; set; }
		public SizeClassValue Height { get; set; }

		/// <summary>
		/// The canvas in points: Any 600, Compact 400 and Regular 800 on each axis. A watch is 38 mm,
		/// or 42 mm for a Regular width.
		/// </summary>
		public SizeF ToSizeF (bool watchKit)
		{
			// Height is not consulted for a watch.
			if (watchKit)
				return Width == SizeClassValue.Regular ? new SizeF (156, 195) : new SizeF (136, 170);
			return new SizeF (Points (Width), Points (Height));
		}

		static float Points (SizeClassValue value)
		{
			// For example, a Compact width and a Regular height give a canvas of 400 by 800.
			return value == SizeClassValue.Compact ? 400 : value == SizeClassValue.Regular ? 800 : 600;
		}
	}
}
