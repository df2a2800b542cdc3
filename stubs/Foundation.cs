// Stand-in for iOS (Foundation): iOS can't run here, so this holds only what the library calls.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Foundation {
	public class NSObject : IDisposable {
		// Identity, unless a subclass says otherwise.
		public virtual bool IsEqual (NSObject anObject)
		{
			return ReferenceEquals (this, anObject);
		}

		public nuint GetNativeHash ()
		{
			return (nuint) RuntimeHelpers.GetHashCode (this);
		}

		public virtual void AwakeFromNib ()
		{
		}

		public virtual void Dispose ()
		{
		}
	}

	// Bytes in unmanaged memory, freed by Dispose.
	public class NSData : NSObject {
		internal NSData (byte [] bytes)
		{
			Length = (nuint) bytes.Length;
			Bytes = Marshal.AllocHGlobal (bytes.Length);
			Marshal.Copy (bytes, 0, Bytes, bytes.Length);
		}

		public nuint Length { get; }
		public IntPtr Bytes { get; private set; }

		public override void Dispose ()
		{
			Marshal.FreeHGlobal (Bytes);
			Bytes = IntPtr.Zero;
		}
	}
}
