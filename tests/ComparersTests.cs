/*
 * Tests the Comparers equality comparers for NSObject, UIColor and AssemblyName, the RGBA check on
 * colours and the system font size. The assembly attribute turns off parallel runs for the whole
 * test assembly, so tests in any class that change static flags, such as the legacy UI and iOS 7
 * switches, cannot affect one another.
 */
using System.Reflection;
using Foundation;
using MonoTouch.Design;
using UIKit;
using Xunit;

// The stand-in for iOS keeps one application and static settings, as iOS does: tests run one at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace Tests {
	public class ComparersTests {
		/// <summary>
		/// IsEqual answers true for anything, which shows whether the comparer defers to IsEqual
		/// and on which argument.
		/// </summary>
		class AlwaysEqual : NSObject {
			public override bool IsEqual (NSObject anObject) => true;
		}

		[Fact]
		public void NSObjectsEqualWhenBothNullOrIsEqualSaysSo ()
		{
			Assert.True (Comparers.NSObject.Equals (null, null));
			Assert.False (Comparers.NSObject.Equals (null, new AlwaysEqual ()));
			Assert.False (Comparers.NSObject.Equals (new AlwaysEqual (), null));
			// Equals defers to the first argument's IsEqual: with AlwaysEqual first the result is
			// true, while two plain NSObject instances are not equal.
			Assert.True (Comparers.NSObject.Equals (new AlwaysEqual (), new NSObject ()));
			Assert.False (Comparers.NSObject.Equals (new NSObject (), new NSObject ()));
		}

		[Fact]
		public void ColoursCompareByChannelsUnlessOneIsAPattern ()
		{
			var comparer = Comparers.UIColor;
			Assert.True (comparer.Equals (UIColor.FromWhiteAlpha (1, 1), UIColor.FromRGBA (1, 1, 1, 1)));
			Assert.False (comparer.Equals (UIColor.FromRGBA (0.5f, 0.2f, 1, 1), UIColor.FromRGBA (0.5f, 0.3f, 1, 1)));
			// A pattern colour has no readable channels, so it equals only its own instance, not a
			// second pattern or a channel colour.
			var pattern = UIColor.FromPatternImage (null);
			Assert.True (comparer.Equals (pattern, pattern));
			Assert.False (comparer.Equals (pattern, UIColor.FromPatternImage (null)));
			Assert.False (comparer.Equals (pattern, UIColor.FromRGBA (0, 0, 0, 0)));

			// Channel colours hash to small fixed values, while a pattern's hash comes from its
			// native hash, which matches its equality by instance.
			Assert.Equal (0, comparer.GetHashCode (UIColor.FromRGBA (0.5f, 0.2f, 1, 1)));
			Assert.Equal (1, comparer.GetHashCode (UIColor.FromRGBA (1, 1, 1, 0.5f)));
			Assert.Equal ((int) pattern.GetNativeHash (), comparer.GetHashCode (pattern));
		}

		[Fact]
		public void OnlyChannelColoursCanBeReadAsRGBA ()
		{
			Assert.True (NativeExtensions.CanGetRGBA (UIColor.FromRGBA (1, 0, 0, 1)));
			Assert.True (NativeExtensions.CanGetRGBA (UIColor.FromWhiteAlpha (0.5f, 1)));
			Assert.False (NativeExtensions.CanGetRGBA (UIColor.FromPatternImage (null)));
		}

		[Fact]
		public void AssemblyNamesCountTheKeyTokenUnlessRetargetable ()
		{
			const string Lib = "Lib, Version=1.0.0.0, Culture=neutral, PublicKeyToken=0123456789abcdef";
			bool Same (string one, string two) => Comparers.AssemblyName.Equals (new AssemblyName (one), new AssemblyName (two));

			Assert.True (Same (Lib, Lib));
			Assert.False (Same (Lib, Lib.Replace ("Lib,", "Other,")));
			Assert.False (Same (Lib, Lib.Replace ("1.0.0.0", "2.0.0.0")));
			Assert.False (Same (Lib, Lib.Replace ("neutral", "fr")));
			Assert.False (Same (Lib, Lib.Replace ("0123", "3210")));
			// Retargetable=Yes on the first name makes the key token ignored, so differing tokens
			// still match; the hash also leaves the token out, so such names hash alike.
			Assert.True (Same (Lib + ", Retargetable=Yes", Lib.Replace ("0123", "3210")));
			Assert.Equal (Comparers.AssemblyName.GetHashCode (new AssemblyName (Lib)), Comparers.AssemblyName.GetHashCode (new AssemblyName (Lib.Replace ("0123", "3210"))));
			// A null second name compares as unequal instead of throwing.
			Assert.False (Comparers.AssemblyName.Equals (new AssemblyName (Lib), null));
		}

		[Fact]
		public void SystemFontSizeIs29 ()
		{
			Assert.Equal ((nfloat) 29, UIFonts.SystemFontSize);
		}
	}
}
