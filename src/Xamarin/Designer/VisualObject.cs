using System;
using System.Drawing;

namespace Xamarin.Designer {
	public class ModelObject {
		public Exception Error { get; private set; }

		public void SetError (Exception error)
		{
			Error = error;
		}
	}

	public class VisualObject : ModelObject {
		public VisualObject Parent { get; set; }
		public RectangleF Frame { get; private set; }

		/// <summary>
		/// What Render draws: the size of the frame.
		/// </summary>
		public SizeF ContentSize => Frame.Size;

		/// <summary>
		/// The PNG that Render made of this object.
		/// </summary>
		public byte[] RenderedImage { get; set; }

		public virtual void SetFrame (RectangleF frame)
		{
			Frame = frame;
		}
	}

	public class Scene : VisualObject {
	}
}
