/*
 * Supplies shared equality comparers for native objects, colors and assembly names through static
 * fields. The color comparer compares RGBA components when both colors can supply them and
 * otherwise falls back to the native-object comparer, which uses the native equality and hash.
 * Assembly names match on name, version, culture and public key token.
 */
using System;
using System.Linq;
using Foundation;
using System.Reflection;
using System.Collections.Generic;

namespace MonoTouch.Design {
	public static class Comparers {

		public static readonly IEqualityComparer<NSObject> NSObject = new NSObjectComparer ();
		public static readonly IEqualityComparer<UIKit.UIColor> UIColor = new UIColorComparer ();
		public static readonly IEqualityComparer<AssemblyName> AssemblyName = new AssemblyNameComparer ();

		class NSObjectComparer : IEqualityComparer<NSObject> {
			public bool Equals (NSObject x, NSObject y)
			{
				// Two nulls are equal, and one null is unequal; only non-null pairs reach the
				// native equality check.
				return x == null ? y == null : (y == null ? false : x.IsEqual (y));
			}

			public int GetHashCode (NSObject obj)
			{
				if (obj == null)
					throw new ArgumentNullException ("obj");
				
				return (int) obj.GetNativeHash ();
			}
		}

		class UIColorComparer : IEqualityComparer<UIKit.UIColor> {
			public bool Equals (UIKit.UIColor one, UIKit.UIColor two)
			{
				if (one == null)
					return two == null;
				if (two == null)
					return false;
				
				// Both colors must expose RGBA, because a mixed pair goes to native equality
				// instead.
				if (NativeExtensions.CanGetRGBA (one) && NativeExtensions.CanGetRGBA (two)) {
					nfloat r, g, b, a, r2, g2, b2, a2;
					one.GetRGBA (out r, out g, out b, out a);
					two.GetRGBA (out r2, out g2, out b2, out a2);
					
					return r == r2 && g == g2 && b == b2 && a == a2;
				}
				
				// Here NSObject resolves to the comparer field above, not the type.
				return NSObject.Equals (one, two);	
			}
		
			public int GetHashCode (UIKit.UIColor obj)
			{
				if (obj == null)
					throw new ArgumentNullException ("obj");
				
				nfloat r, g, b, a;
				
				if (NativeExtensions.CanGetRGBA (obj)) {
					obj.GetRGBA (out r, out g, out b, out a);
					// Components are truncated to int, so a color with r=0.5, g=1, b=0, a=1 hashes
					// to 0^1^0^1 = 0.
					return (int) r ^ (int) g ^ (int) b ^ (int) a;
				}
				
				return NSObject.GetHashCode (obj);
			}
		}
		
		class AssemblyNameComparer : IEqualityComparer<AssemblyName> {
			public bool Equals (AssemblyName x, AssemblyName y)
			{
				return x == null ? 
					y == null 
					: (y == null ? false : 
						(String.Equals (x.Name, y.Name, StringComparison.Ordinal) &&
							x.Version == y.Version && 
							(x.CultureInfo == null && y.CultureInfo == null || x.CultureInfo != null && x.CultureInfo.Equals (y.CultureInfo)) &&
							(x.Flags.HasFlag (AssemblyNameFlags.Retargetable) || y.Flags.HasFlag (AssemblyNameFlags.Retargetable) ||
							(x.GetPublicKeyToken () == null && y.GetPublicKeyToken () == null || x.GetPublicKeyToken () != null && y.GetPublicKeyToken () != null && x.GetPublicKeyToken ().SequenceEqual (y.GetPublicKeyToken ())))));
			}
			
			public int GetHashCode (AssemblyName obj)
			{
				if (obj == null)
					throw new ArgumentNullException ("obj");
					
				// The token is left out of the hash, so names that match through retargeting still
				// hash alike.
				return obj.Name.GetHashCode () ^ (obj.Version == null ? 0 : obj.Version.GetHashCode ()) ^ (obj.CultureInfo == null ? 0 : obj.CultureInfo.GetHashCode ());
			}
		}
	}
}
