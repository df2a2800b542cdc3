namespace MonoTouch.Design.Server {
	public static class ServerParser {
		/// <summary>
		/// Whether the iOS that renders is 7 or later, so that views are drawn with DrawViewHierarchy.
		/// </summary>
		public static bool AtLeastiOS7 { get; set; } = true;
	}
}
