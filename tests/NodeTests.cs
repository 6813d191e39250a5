/*
 * Runs the same scenarios against the node types reached through the Full and Early aliases; tests
 * marked Fact use only FullNode. Each test builds a PluginHost, passes message lines through Frame
 * and reads output pins as invariant-culture text. Host and node persist across frames, so bang
 * pins are expected true only in the frame whose messages trigger them, while positions, addresses
 * and watch outputs keep their values.
 */
extern alias Full;
extern alias Early;

using System;
using VVVV.Host;
using Xunit;
using FullNode = Full::VVVV.Nodes.StringgFantastickReaderNode;
using EarlyNode = Early::VVVV.Nodes.StringgFantastickReaderNode;

public class NodeTests
{
	[Theory]
	[InlineData(typeof(FullNode))]
	[InlineData(typeof(EarlyNode))]
	public void Words(Type node)
	{
		var host = new PluginHost(node);
		host.Frame("X 1", "B 120 40 2");
		// Output expects every line split into words and flattened in order, and Bin Size the word
		// count of each line: "X 1" gives 2, "B 120 40 2" gives 4.
		Assert.Equal(new[] { "X", "1", "B", "120", "40", "2" }, host.Get("Output"));
		Assert.Equal(new[] { "2", "4" }, host.Get("Bin Size"));
		// An empty frame gives Input zero slices; the other inputs keep their one default slice,
		// so Evaluate may still receive a SpreadMax of 1.
		host.Frame();
		Assert.Empty(host.Get("Output"));
		Assert.Empty(host.Get("Bin Size"));
	}

	[Fact]
	public void Filters()
	{
		var host = new PluginHost(typeof(FullNode));
		host.Set("Filters", "X", "IP");
		host.Frame("X 1", "IP 127.0.0.1", "V", "XY 2");
		// Filters drop lines whose first word equals a filter; "XY 2" survives, so matching is on
		// the whole word rather than a prefix.
		Assert.Equal(new[] { "V", "XY 2" }, host.Get("Filtered Input"));
	}

	[Theory]
	[InlineData(typeof(FullNode))]
	[InlineData(typeof(EarlyNode))]
	public void Touches(Type node)
	{
		var host = new PluginHost(node);
		host.Frame("X 1", "B 120 40 2");
		// The touch pins are expected to have five slices, with the touch numbered 2 at index 1
		// and its coordinates 120 and 40.
		Assert.Equal(new[] { "1" }, host.Get("Touch Count"));
		Assert.Equal(new[] { "False", "True", "False", "False", "False" }, host.Get("Bang on Touch Begin"));
		Assert.Equal(new[] { "False", "True", "False", "False", "False" }, host.Get("Is Touching"));
		Assert.Equal(new[] { "0", "120", "0", "0", "0" }, host.Get("Touch Position X"));
		Assert.Equal(new[] { "0", "40", "0", "0", "0" }, host.Get("Touch Position Y"));

		host.Frame("M 125 44 2");
		// Begin is true only in its own frame; the move sets Move and updates X to 125.
		Assert.Equal("False", host.Get("Bang on Touch Begin")[1]);
		Assert.Equal("True", host.Get("Bang on Touch Move")[1]);
		Assert.Equal("True", host.Get("Is Touching")[1]);
		Assert.Equal("125", host.Get("Touch Position X")[1]);

		host.Frame("E 130 50 2");
		Assert.Equal("False", host.Get("Bang on Touch Move")[1]);
		Assert.Equal("True", host.Get("Bang on Touch End")[1]);
		Assert.Equal("False", host.Get("Is Touching")[1]);

		host.Frame();
		// After the end, an empty frame clears End but leaves the last coordinates 130 and 50.
		Assert.Equal("False", host.Get("Bang on Touch End")[1]);
		Assert.Equal("130", host.Get("Touch Position X")[1]);
		Assert.Equal("50", host.Get("Touch Position Y")[1]);
	}

	[Theory]
	[InlineData(typeof(FullNode))]
	[InlineData(typeof(EarlyNode))]
	public void IpAddress(Type node)
	{
		var host = new PluginHost(node);
		host.Frame("IP 127.0.0.1");
		Assert.Equal(new[] { "127.0.0.1" }, host.Get("IP Address"));
		Assert.Equal(new[] { "True" }, host.Get("Bang on IP"));
		host.Frame();
		Assert.Equal(new[] { "False" }, host.Get("Bang on IP"));
		Assert.Equal(new[] { "127.0.0.1" }, host.Get("IP Address"));
	}

	[Fact]
	public void Volume()
	{
		var host = new PluginHost(typeof(FullNode));
		host.Frame("V");
		Assert.Equal(new[] { "True" }, host.Get("Bang on Volume Press"));
		host.Frame();
		Assert.Equal(new[] { "False" }, host.Get("Bang on Volume Press"));
	}

	[Fact]
	public void InitAndVersion()
	{
		var host = new PluginHost(typeof(FullNode));
		// An init message bangs Init and sets the version; a later version message changes it
		// without a bang.
		host.Frame("FantaStick init 1.2");
		Assert.Equal(new[] { "True" }, host.Get("Bang on Init"));
		Assert.Equal(new[] { "1.2" }, host.Get("Fantastick Version"));
		host.Frame("FantaStick version 1.3");
		Assert.Equal(new[] { "False" }, host.Get("Bang on Init"));
		Assert.Equal(new[] { "1.3" }, host.Get("Fantastick Version"));
	}

	[Theory]
	[InlineData(typeof(FullNode))]
	[InlineData(typeof(EarlyNode))]
	public void Watch(Type node)
	{
		var host = new PluginHost(node);
		host.Set("Watch Command", "B");
		host.Frame("X 1", "B 120 40 2");
		Assert.Equal(new[] { "True" }, host.Get("Bang on Watch Found"));
		Assert.Equal(new[] { "B", "120", "40", "2" }, host.Get("Watch Output"));
		host.Frame();
		Assert.Equal(new[] { "False" }, host.Get("Bang on Watch Found"));
	}

	[Fact]
	public void FurtherWatches()
	{
		var host = new PluginHost(typeof(FullNode));
		host.Set("Watch2 Command", "Q");
		host.Set("Watch3 Command", "R");
		host.Set("Watch4 Command", "S");
		host.Set("Watch5 Command", "T");
		// Q matches twice, and Watch2 Output expects the later line "Q 5 6".
		host.Frame("Q 2", "R 3", "S 4", "T 5", "Q 5 6");
		foreach (var watch in new[] { "Watch2", "Watch3", "Watch4", "Watch5" })
			Assert.Equal(new[] { "True" }, host.Get($"Bang on {watch} Found"));
		Assert.Equal(new[] { "Q", "5", "6" }, host.Get("Watch2 Output"));
		Assert.Equal(new[] { "R", "3" }, host.Get("Watch3 Output"));
		Assert.Equal(new[] { "S", "4" }, host.Get("Watch4 Output"));
		Assert.Equal(new[] { "T", "5" }, host.Get("Watch5 Output"));

		host.Set("Watch Command", "T");
		host.Frame("T 7");
		Assert.Equal(new[] { "True" }, host.Get("Bang on Watch Found"));
		// With Watch and Watch5 both set to T, only Watch bangs, and Watch5 keeps its output from
		// the previous frame.
		Assert.Equal(new[] { "False" }, host.Get("Bang on Watch5 Found"));
		Assert.Equal(new[] { "T", "5" }, host.Get("Watch5 Output"));
	}
}
