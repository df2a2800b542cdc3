// Stand-in for iOS (CoreGraphics): points, sizes, rectangles and colours, and the context that an image
// context draws into through SkiaSharp.
using System.Drawing;
using SkiaSharp;

namespace CoreGraphics {
	public struct CGPoint {
		public static readonly CGPoint Empty;
		public nfloat X, Y;

		public CGPoint (nfloat x, nfloat y)
		{
			X = x;
			Y = y;
		}
	}

	public struct CGSize {
		public nfloat Width, Height;

		public CGSize (nfloat width, nfloat height)
		{
			Width = width;
			Height = height;
		}

		public SizeF ToSizeF () => new SizeF ((float) Width, (float) Height);
		public static explicit operator CGSize (SizeF size) => new CGSize (size.Width, size.Height);
	}

	public struct CGRect {
		public static readonly CGRect Empty;
		public nfloat X, Y, Width, Height;

		public CGRect (nfloat x, nfloat y, nfloat width, nfloat height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public CGRect (CGPoint location, CGSize size) : this (location.X, location.Y, size.Width, size.Height)
		{
		}

		public CGPoint Location => new CGPoint (X, Y);
		public CGSize Size => new CGSize (Width, Height);
		public bool IsEmpty => Width <= 0 || Height <= 0;

		public RectangleF ToRectangleF () => new RectangleF ((float) X, (float) Y, (float) Width, (float) Height);
		public static explicit operator CGRect (RectangleF rect) => new CGRect (rect.X, rect.Y, rect.Width, rect.Height);
		internal SKRect ToSKRect () => SKRect.Create ((float) X, (float) Y, (float) Width, (float) Height);
	}

	// RGB colours have 4 components, grey ones 2, pattern colours only their alpha.
	public class CGColor {
		internal CGColor (nint numberOfComponents)
		{
			NumberOfComponents = numberOfComponents;
		}

		public nint NumberOfComponents { get; }
	}

	// One image context: a bitmap of size × scale pixels, drawn in points.
	public class CGContext {
		internal CGContext (SKBitmap bitmap, nfloat scale)
		{
			Bitmap = bitmap;
			Scale = scale;
			Canvas = new SKCanvas (bitmap);
			Canvas.Clear ();
			Canvas.Scale ((float) scale);
		}

		internal SKBitmap Bitmap { get; }
		internal SKCanvas Canvas { get; }
		internal nfloat Scale { get; }

		internal void Dispose ()
		{
			Canvas.Dispose ();
			Bitmap.Dispose ();
		}
	}
}
