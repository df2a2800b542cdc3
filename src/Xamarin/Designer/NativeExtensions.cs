namespace Xamarin.Designer {
	public static class NativeExtensions {
		/// <summary>
		/// Whether the designed app keeps the iOS 6 look.
		/// </summary>
		public static bool ApplicationUsesLegacyUI { get; set; }
	}
}
