// Stand-in for the vvvv SDK: only the types and members that the gFantastickReader node files use.
using System;

namespace VVVV.PluginInterfaces.V2
{
	// A pin's slices, handed to each [Input]/[Output] field by the host.
	public interface ISpread<T>
	{
		int SliceCount { get; set; }
		T this[int index] { get; set; }
	}

	public interface IPluginEvaluate
	{
		void Evaluate(int SpreadMax);
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class PluginInfoAttribute : Attribute
	{
		public string Name { get; set; }
		public string Category { get; set; }
		public string Help { get; set; }
		public string Tags { get; set; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class InputAttribute : Attribute
	{
		public InputAttribute(string name) { Name = name; }
		public string Name { get; }
		public string DefaultString { get; set; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class OutputAttribute : Attribute
	{
		public OutputAttribute(string name) { Name = name; }
		public string Name { get; }
	}
}

namespace VVVV.Core.Logging
{
	public enum LogType { Debug }

	public interface ILogger
	{
		void Log(LogType type, string message);
	}
}

// The node files name these namespaces only in using directives; each needs one type to exist.
namespace VVVV.PluginInterfaces.V1 { internal static class Namespace { } }
namespace VVVV.PluginInterfaces.V2.Graph { internal static class Namespace { } }
namespace VVVV.Utils.VColor { internal static class Namespace { } }
namespace VVVV.Utils.VMath { internal static class Namespace { } }
