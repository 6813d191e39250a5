// Stand-in for the vvvv host's pin wiring: creates a node, hands each [Input]/[Output] field a
// spread, sets inputs, runs a frame and reads outputs, all as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using VVVV.PluginInterfaces.V2;

namespace VVVV.Host
{
	internal interface IPin
	{
		int SliceCount { get; set; }
		string[] Read();
		void Write(string[] values);
	}

	// A cyclic spread: any index wraps around the slice count.
	internal class Spread<T> : ISpread<T>, IPin
	{
		private readonly List<T> FSlices = new List<T>();

		public int SliceCount
		{
			get { return FSlices.Count; }
			set
			{
				if (value < FSlices.Count)
					FSlices.RemoveRange(value, FSlices.Count - value);
				while (FSlices.Count < value)
					FSlices.Add(default(T));
			}
		}

		public T this[int index]
		{
			get { return FSlices[Wrap(index)]; }
			set { FSlices[Wrap(index)] = value; }
		}

		private int Wrap(int index)
		{
			return ((index % SliceCount) + SliceCount) % SliceCount;
		}

		public string[] Read()
		{
			return FSlices.Select(s => Convert.ToString(s, CultureInfo.InvariantCulture)).ToArray();
		}

		public void Write(string[] values)
		{
			SliceCount = values.Length;
			for (int i = 0; i < values.Length; i++)
				FSlices[i] = (T)Convert.ChangeType(values[i], typeof(T), CultureInfo.InvariantCulture);
		}
	}

	public class PluginHost
	{
		private readonly IPluginEvaluate FNode;
		private readonly Dictionary<string, IPin> FInputs = new Dictionary<string, IPin>();
		private readonly OrderedDictionary<string, IPin> FOutputs = new OrderedDictionary<string, IPin>();

		public PluginHost(Type nodeType)
		{
			FNode = (IPluginEvaluate)Activator.CreateInstance(nodeType);
			foreach (var field in nodeType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				var input = field.GetCustomAttribute<InputAttribute>();
				var output = field.GetCustomAttribute<OutputAttribute>();
				if (input == null && output == null)
					continue;
				var sliceType = field.FieldType.GetGenericArguments()[0];
				var pin = (IPin)Activator.CreateInstance(typeof(Spread<>).MakeGenericType(sliceType));
				field.SetValue(FNode, pin);
				if (input != null)
				{
					pin.Write(new[] { input.DefaultString });
					FInputs[input.Name] = pin;
				}
				else
				{
					pin.SliceCount = 1;
					FOutputs[output.Name] = pin;
				}
			}
		}

		public IEnumerable<string> Outputs
		{
			get { return FOutputs.Keys; }
		}

		public void Set(string pin, params string[] values)
		{
			FInputs[pin].Write(values);
		}

		public string[] Get(string pin)
		{
			return FOutputs[pin].Read();
		}

		// Runs one frame: the messages become the Input pin's slices, and vvvv hands Evaluate the
		// largest slice count of the inputs.
		public void Frame(params string[] messages)
		{
			Set("Input", messages);
			FNode.Evaluate(FInputs.Values.Max(p => p.SliceCount));
		}
	}
}
