// The host's part, on the stand-in host: lists the node, creates it, fills its inputs from a mesh
// file (one line a pin: "pin name: values separated by blanks"), evaluates it once, prints the
// outputs and deletes the node.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using StandIn;
using VVVV.Nodes;
using VVVV.PluginInterfaces.V1;

IPluginInfo info = PluginMeshTemplate.PluginInfo;
Console.WriteLine(info.Name + " (" + info.Category + "): " + info.Help);
IPlugin node = (IPlugin)Activator.CreateInstance(typeof(PluginMeshTemplate).Assembly.GetType(info.Namespace + "." + info.Class));

Host host = new Host();
node.SetPluginHost(host);
foreach (string line in File.ReadAllLines(args[0]).Where(line => line.Contains(':')))
{
	string[] pinAndValues = line.Split(':', 2);
	host.Pins[pinAndValues[0].Trim()].Fill(pinAndValues[1].Split(' ', StringSplitOptions.RemoveEmptyEntries)
		.Select(value => double.Parse(value, CultureInfo.InvariantCulture)).ToArray());
}
host.Evaluate(node);

foreach (string name in new[] { "Transformed vertices", "Normal information", "Texture coords", "Original Texture coords", "Transformed indices" })
{
	ValuePin pin = host.Pins[name];
	Console.WriteLine(name + " (" + pin.SliceCount + "): " + string.Join(" ", Enumerable.Range(0, pin.SliceCount)
		.Select(i => "(" + string.Join(" ", pin[i].Select(value => value.ToString("0.###", CultureInfo.InvariantCulture))) + ")")));
}
((IDisposable)node).Dispose();
