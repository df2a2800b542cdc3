/*
 * Builds a live UIKit view tree and a matching ProxiedView model tree, and wraps them in a
 * controller and its model. It then calls Renderer's Preflight, ApplyMetrics and Render, in that
 * order, with the same metrics, window, model and controller. The result is read back from the
 * model: an Error or a missing RenderedImage ends the program with exit code 1. Otherwise the PNG
 * bytes are written and the program returns 0.
 */
using System;
using System.Drawing;
using System.IO;
using CoreGraphics;
using MonoTouch.Design;
using MonoTouch.Design.Server;
using UIKit;
using Xamarin.Designer;

// Designs a controller whose view holds coloured views and an empty image view, shows it with a navigation
// bar and a tab bar on a retina4 screen, and writes the PNG to the path given.
var root = new UIView { BackgroundColor = UIColor.FromWhiteAlpha (1, 1) };
var rootModel = new ProxiedView { ProxiedObject = root };
// Keeps both trees in step, since every view added to root also becomes a ProxiedView child of
// rootModel whose Parent is rootModel.
void Add (UIView view)
{
	root.AddSubview (view);
	rootModel.Subviews.Add (new ProxiedView { ProxiedObject = view, Parent = rootModel });
}
Add (new UIView (new CGRect (20, 100, 280, 120)) { BackgroundColor = UIColor.FromRGBA (0.9f, 0.2f, 0.2f, 1) });
Add (new UIView (new CGRect (20, 240, 130, 130)) { BackgroundColor = UIColor.FromRGBA (0.2f, 0.5f, 0.9f, 1) });
Add (new UIImageView { Frame = new CGRect (170, 240, 130, 130) });

var controller = new UIViewController { View = root };
var model = new ProxiedViewController { ProxiedObject = controller, View = rootModel, Storyboard = new Storyboard () };
var metrics = new SimulatedMetricsContainer {
	StatusBar = new SimulatedBarMetrics (),
	TopBar = new SimulatedBarMetrics (),
	NavigationMetrics = new SimulatedNavigationMetrics (),
	TabBarMetrics = new SimulatedBarMetrics (),
	Destination = new SimulatedScreenMetrics { Type = "retina4" },
};
var window = new UIWindow (new CGRect (0, 0, 320, 480));

Renderer.Preflight (model);
Renderer.ApplyMetrics (metrics, window, model, controller);
Renderer.Render (metrics, window, model, controller);

if (model.Error != null || model.RenderedImage == null) {
	Console.Error.WriteLine ("Not rendered: " + model.Error);
	return 1;
}
// With no argument, the PNG goes to design.png in the working directory.
var path = args.Length > 0 ? args [0] : "design.png";
File.WriteAllBytes (path, model.RenderedImage);
Console.WriteLine ($"Wrote {model.ContentSize.Width}×{model.ContentSize.Height} points at {Renderer.ScaleFactor}x to {path}");
return 0;
