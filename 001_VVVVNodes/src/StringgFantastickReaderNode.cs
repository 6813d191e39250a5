/*
 * Parses lines of space-separated touch and status messages into vvvv output pins on each Evaluate
 * call. Each line is split into words, and the words of all lines are written back to back into
 * one output, with a per-line word count beside it. Lines whose first word matches a filter are
 * left out of a pass-through copy, and up to five watch commands capture the words of a matching
 * line. The first word then selects how the line updates the touch slots, the IP, the volume and
 * init bangs, or the version. Bangs are cleared at the start of every call, while touch state,
 * positions, IP and version keep their last values.
 */
using System;
using System.ComponentModel.Composition;

using VVVV.PluginInterfaces.V1;
using VVVV.PluginInterfaces.V2;
using VVVV.Core.Logging;

using VVVV.Utils.VColor;
using VVVV.Utils.VMath;

namespace VVVV.Nodes 
{
	#region PluginInfo
	[PluginInfo(Name = "gFantastickReader",
	            Category = "String",
	            Help = "Parse Fantastick Messages",
	            Tags = "Fantastick")]
	#endregion PluginInfo
	public class StringgFantastickReaderNode : IPluginEvaluate
	{
		/// <summary>
		/// Touch numbers in messages count from 1, so they map to slots 0 to MAX_TOUCHES-1.
		/// </summary>
		private const int MAX_TOUCHES = 5;
		
		#region Pins
		[Input("Input",DefaultString="")]
		private ISpread<string> fInput;
		
		[Input("Filters",DefaultString="")]
		private ISpread<string> fFilters;
		
		[Output("Output")]		
		private ISpread<string> FOutput;
		
		[Output("Filtered Input")]		
		private ISpread<string> FInputFiltered;
		
		[Output("Bin Size")]
		private ISpread<int> FBinSize;
		
		[Output("IP Address")]
		private ISpread<string> FIpAddress;
	
		[Output("Touch Count")]
		private ISpread<int> FTouchCount;
		
		[Output("Is Touching")]
		private ISpread<bool> FIsTouching;
		
		[Output("Bang on IP")]
		private ISpread<bool> FIP;
		
		[Output("Bang on Init")]
		private ISpread<bool> FInit;
		
		[Output("Bang on Volume Press")]
		private ISpread<bool> FBangOnVolume;
		
		[Output("Fantastick Version")]
		private ISpread<string> FVersion;
		
		[Output("Bang on Touch Begin")]
		private ISpread<bool> FTouchBegin;
		
		[Output("Bang on Touch Move")]
		private ISpread<bool> FTouchMove;
		
		[Output("Bang on Touch End")]
		private ISpread<bool> FTouchEnd;
		
		[Output("Touch Position X")]
		private ISpread<double> FTouchX;
		
		[Output("Touch Position Y")]
		private ISpread<double> FTouchY;
		
		[Input("Watch Command",DefaultString="")]
		private ISpread<string> fWatchCommand;
		
		[Output("Bang on Watch Found")]
		private ISpread<bool> FWatchFound;
		
		[Output("Watch Output")]
		private ISpread<string> FWatchOutput;
		
		[Input("Watch2 Command",DefaultString="")]
		private ISpread<string> fWatch2Command;
		
		[Output("Bang on Watch2 Found")]
		private ISpread<bool> FWatch2Found;
		
		[Output("Watch2 Output")]
		private ISpread<string> FWatch2Output;
		
		[Input("Watch3 Command",DefaultString="")]
		private ISpread<string> fWatch3Command;
		
		[Output("Bang on Watch3 Found")]
		private ISpread<bool> FWatch3Found;
		
		[Output("Watch3 Output")]
		private ISpread<string> FWatch3Output;
		
		[Input("Watch4 Command",DefaultString="")]
		private ISpread<string> fWatch4Command;
		
		[Output("Bang on Watch4 Found")]
		private ISpread<bool> FWatch4Found;
		
		[Output("Watch4 Output")]
		private ISpread<string> FWatch4Output;
		
		[Input("Watch5 Command",DefaultString="")]
		private ISpread<string> fWatch5Command;
		
		[Output("Bang on Watch5 Found")]
		private ISpread<bool> FWatch5Found;
		
		[Output("Watch5 Output")]
		private ISpread<string> FWatch5Output;
		#endregion Pins
		
		/// <summary>
		/// Filled in by MEF through the Import attribute; the log helper writes debug messages
		/// through it.
		/// </summary>
		[Import()]
		private ILogger FLogger;
		
		//called when data for any output pin is requested
		public void Evaluate(int SpreadMax)
		{
			int touch;
			// c is the number of words written to FOutput so far, so the words of line j start at
			// offset c.
			int c = 0;
			
			// Holds one word count per input line, so the flat FOutput can be cut back into lines.
			FBinSize.SliceCount = fInput.SliceCount;
			// Words from every line are written back to back into this spread, so it is sized
			// large up front, grown for a line that would not fit, and trimmed to the real word
			// count once all lines are parsed.
			FOutput.SliceCount = 99;
			FTouchBegin.SliceCount =  FTouchMove.SliceCount = FTouchEnd.SliceCount = FTouchX.SliceCount = FTouchY.SliceCount = FIsTouching.SliceCount = MAX_TOUCHES;
			
			// Only the per-touch bangs are reset, so FIsTouching and the positions carry over
			// until a later message changes them.
			for(int i=0;i<MAX_TOUCHES;i++) {
				FTouchBegin[i] = FTouchMove[i] = FTouchEnd[i] = false;
			}
			
			FInit[0] = false;
			FIP[0] = false;
			FBangOnVolume[0] = false;
			FWatchFound[0] = false;
			FWatch2Found[0] = false;
			FWatch3Found[0] = false;
			FWatch4Found[0] = false;
			FWatch5Found[0] = false;
			// Rebuilt from empty on every call and grown by one slice for each line that is kept.
			FInputFiltered.SliceCount = 0;
			
			for(int j=0;j<fInput.SliceCount;j++) {
				var tmp = fInput[j].Split(' ');
			
				// The output only grows here; for example, c = 97 and a 5-word line give 102
				// slices.
				FOutput.SliceCount = Math.Max(FOutput.SliceCount, c+tmp.Length);
				for(int l=0;l<tmp.Length;l++) {
					FOutput[l+c] = tmp[l];
				}
				
				// Split always returns at least one element, so tmp[0] exists for any line.
				string cmd = tmp[0];
				bool isFiltered = false;
				
				// Stops at the first filter equal to the first word.
				for(int k=0;k<fFilters.SliceCount && !isFiltered;k++) {
					if(cmd.Equals(fFilters[k])) {
						isFiltered = true;
					}
				}
				
				if(!isFiltered) {
					FInputFiltered.SliceCount+=1;
					FInputFiltered[FInputFiltered.SliceCount-1] = fInput[j];
				}
				// The watches form an else-if chain, so a line feeds only the first watch whose
				// command matches. When several lines match in one call, the last one is what the
				// watch output holds.
				if(cmd.Equals(fWatchCommand[0])) {
					FWatchFound[0] = true;
					FWatchOutput.SliceCount = tmp.Length;
					for(int m=0; m<tmp.Length; m++) {
						FWatchOutput[m] = tmp[m];
					}
				} else if(cmd.Equals(fWatch2Command[0])) {
					FWatch2Found[0] = true;
					FWatch2Output.SliceCount = tmp.Length;
					for(int m=0; m<tmp.Length; m++) {
						FWatch2Output[m] = tmp[m];
					}
				} else if(cmd.Equals(fWatch3Command[0])) {
					FWatch3Found[0] = true;
					FWatch3Output.SliceCount = tmp.Length;
					for(int m=0; m<tmp.Length; m++) {
						FWatch3Output[m] = tmp[m];
					}
				}
				else if(cmd.Equals(fWatch4Command[0])) {
					FWatch4Found[0] = true;
					FWatch4Output.SliceCount = tmp.Length;
					for(int m=0; m<tmp.Length; m++) {
						FWatch4Output[m] = tmp[m];
					}
				}
				else if(cmd.Equals(fWatch5Command[0])) {
					FWatch5Found[0] = true;
					FWatch5Output.SliceCount = tmp.Length;
					for(int m=0; m<tmp.Length; m++) {
						FWatch5Output[m] = tmp[m];
					}
				}
			
				// B, M and E lines must have at least four words: x, y and the touch number.
				switch (tmp[0]) {
					case "X":
						// The second word is the touch count.
						FTouchCount[0] = Convert.ToInt16(tmp[1]);
						break;
					case "B":
						// For example, "B 120 300 2" gives touch slot 1 at X 120 and Y 300.
						touch = Convert.ToInt16(tmp[3])-1;
						// A touch number outside 1 to MAX_TOUCHES has no touch slot, so the message
						// is ignored.
						if(touch < 0 || touch >= MAX_TOUCHES) { break; }
						FIsTouching[touch] = true;
						FTouchBegin[touch] = true;
						// Coordinates are parsed as Int16, so they must be whole numbers from
						// -32768 to 32767. They are stored as doubles.
						FTouchX[touch] = Convert.ToInt16(tmp[1]);
						FTouchY[touch] = Convert.ToInt16(tmp[2]);
						break;
					case "M":
						touch = Convert.ToInt16(tmp[3])-1;
						if(touch < 0 || touch >= MAX_TOUCHES) { break; }
						FIsTouching[touch] = true;
						FTouchMove[touch] = true;
						FTouchX[touch] = Convert.ToInt16(tmp[1]);
						FTouchY[touch] = Convert.ToInt16(tmp[2]);
						break;
					case "E":
						touch = Convert.ToInt16(tmp[3])-1;
						if(touch < 0 || touch >= MAX_TOUCHES) { break; }
						// The end bang and final position are still set while the touch is marked
						// as no longer held.
						FIsTouching[touch] = false;
						FTouchEnd[touch] = true;
						FTouchX[touch] = Convert.ToInt16(tmp[1]);
						FTouchY[touch] = Convert.ToInt16(tmp[2]);
						break;
					case "IP":
						FIpAddress[0] = tmp[1];
						FIP[0] = true;
						break;
					case "V":
						FBangOnVolume[0] = true;
						break;
					case "FantaStick":
						// The init bang fires only for "init", but the third word is taken as the
						// version either way.
						if(tmp[1] == "init") {
							FInit[0] = true;
						}
						FVersion[0] = tmp[2];
						break;
					default:
						
						break;
			}
			
			c+=tmp.Length;
			
			// The word count of line j, which is also how far c was advanced for it.
			FBinSize[j] = tmp.Length;
		}
			
			// Drops the unused slices left from the initial size of 99.
			FOutput.SliceCount = c;
		}
			
		void log(string s)
		{
			FLogger.Log(LogType.Debug, s);
		}
	}
}
