// Stand-in for the vvvv host program: loads a part's assembly, sets input pins from its
// arguments ("Pin Name=value,value"), and runs a frame for each block of message lines read from
// standard input, printing every output pin after it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VVVV.Host;
using VVVV.PluginInterfaces.V2;

var nodeType = Assembly.LoadFrom(args[0]).GetTypes().First(t => t.GetCustomAttribute<PluginInfoAttribute>() != null);
var info = nodeType.GetCustomAttribute<PluginInfoAttribute>();
Console.WriteLine($"{info.Name} ({info.Category})");

var host = new PluginHost(nodeType);
foreach (var arg in args.Skip(1))
{
	var parts = arg.Split('=', 2);
	host.Set(parts[0], parts[1].Split(','));
}

var lines = new List<string>();
string line;
while ((line = Console.ReadLine()) != null)
{
	if (line.Length > 0)
		lines.Add(line);
	else
		RunFrame();
}
if (lines.Count > 0)
	RunFrame();

void RunFrame()
{
	var messages = lines.ToArray();
	lines.Clear();
	try
	{
		host.Frame(messages);
	}
	catch (Exception e)
	{
		Console.WriteLine($"Evaluate failed: {e.GetType().Name}: {e.Message}");
	}
	foreach (var pin in host.Outputs)
		Console.WriteLine($"{pin}: {string.Join(" | ", host.Get(pin))}");
	Console.WriteLine();
}
