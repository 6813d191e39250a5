/*
 * Parses space-separated Fantastick text messages, one per input slice, into vvvv output pins.
 * Evaluate splits each message into words, appends them back to back to Output and records each
 * word count in Bin Size, so the words can be regrouped per message. The first word picks a
 * command: X sets the touch count, B, M and E update one of five touch slots and fire its begin,
 * move or end bang, and IP stores an address and fires its bang. A message whose first word equals
 * the Watch Command is copied to Watch Output. Bangs are cleared at the start of every call, so
 * each is true only in the frame that carried its message.
 */
#region using

using System;
using System.ComponentModel.Composition;

using VVVV.PluginInterfaces.V1;
using VVVV.PluginInterfaces.V2;
using VVVV.PluginInterfaces.V2.Graph;
using VVVV.Core.Logging;

#endregion using

namespace VVVV.Nodes
{
	[PluginInfo(Name = "gFantastickReader", 
	            Category = "String",
	            Help = "Parse Fantastick Messages",
	            Tags = "Fantastick")]
	public class StringgFantastickReaderNode : IPluginEvaluate 
	{	
		#region fields & pins
		
		private const int MAX_TOUCHES = 5;
		[Input("Input", DefaultString = "")]
		ISpread<string> fInput;
		[Input("Watch Command", DefaultString = "")]
		ISpread<string> fWatchCommand;
		
        [Output("Output")]
        ISpread<string> FOutput;
        [Output("Bin Size")]
        ISpread<int> FBinSize;
        [Output("IP Address")]
        ISpread<string> FIpAddress;
        [Output("Touch Count")]
        ISpread<int> FTouchCount;
        [Output("Is Touching")]
        ISpread<bool> FIsTouching;
        [Output("Bang on IP")]
        ISpread<bool> FIP;
        [Output("Bang on Touch Begin")]
        ISpread<bool> FTouchBegin;
        [Output("Bang on Touch Move")]
        ISpread<bool> FTouchMove;
        [Output("Bang on Touch End")]
        ISpread<bool> FTouchEnd;
        [Output("Touch Position X")]
        ISpread<double> FTouchX;
        [Output("Touch Position Y")]
        ISpread<double> FTouchY;
        [Output("Bang on Watch Found")]
        ISpread<bool> FWatchFound;
        [Output("Watch Output")]
        ISpread<string> FWatchOutput;
		
		[Import()]
		ILogger FLogger;
		
		#endregion fields & pins
		
		public void Evaluate(int SpreadMax)
		{
			// Write offset into Output; after each message it moves past that message's words.
			int j = 0;
			
			// set dimensions
			FBinSize.SliceCount = fInput.SliceCount;
			// Words from every message are packed back to back in this spread; it starts at 99,
			// grows for a message that would not fit, and the real count is set once parsing ends.
			FOutput.SliceCount = 99;
			FTouchBegin.SliceCount = FTouchMove.SliceCount = FTouchEnd.SliceCount = FTouchX.SliceCount = FTouchY.SliceCount = FIsTouching.SliceCount = MAX_TOUCHES;

			// initialise bangs
			for(int n=0; n<MAX_TOUCHES; n++) { FTouchBegin[n] = FTouchMove[n] = FTouchEnd[n] = false; }
			// Only slice 0 of these bangs is used, and it is reset each call like the touch bangs.
			FIP[0] = false;
			FWatchFound[0] = false;
			
			// main calc loops
			for (int i=0; i<fInput.SliceCount; i++) 
			{
				string msg = fInput[i];
				string[] bin = msg.Split(' ');
				
				FOutput.SliceCount = Math.Max(FOutput.SliceCount, j + bin.Length);
				for(int i2=0; i2<bin.Length; i2++)
				{
					FOutput[j + i2] = bin[i2];
				}
				
				string cmd = bin[0];
				
				// Only the first Watch Command slice is compared; if several messages match, Watch
				// Output keeps the words of the last one.
				if(cmd.Equals(fWatchCommand[0]))
				{
				    FWatchFound[0] = true;
				    FWatchOutput.SliceCount = bin.Length;
				    for(int i2=0; i2<bin.Length; i2++)
					{
						FWatchOutput[i2] = bin[i2];
					}
				}
				
				switch(cmd)
				{
					case "X":
						// Convert.ToInt16 throws on a word that is not an integer within the Int16
						// range.
						FTouchCount[0] = Convert.ToInt16(bin[1]);
						break;
					case "B":
						// Touch messages carry x, y and a one-based touch id after the command
						// letter; an id without a touch slot is ignored.
						int index = Convert.ToInt16(bin[3]) - 1;
						if(index < 0 || index >= MAX_TOUCHES) { break; }
						FIsTouching[index] = true;
						FTouchBegin[index] = true;
						FTouchX[index] = Convert.ToInt16(bin[1]);
						FTouchY[index] = Convert.ToInt16(bin[2]);
						break;
					case "M":
						index = Convert.ToInt16(bin[3]) - 1;
						if(index < 0 || index >= MAX_TOUCHES) { break; }
						FIsTouching[index] = true;
						FTouchMove[index] = true;
						FTouchX[index] = Convert.ToInt16(bin[1]);
						FTouchY[index] = Convert.ToInt16(bin[2]);
						break;
					case "E":
						index = Convert.ToInt16(bin[3]) - 1;
						if(index < 0 || index >= MAX_TOUCHES) { break; }
						FIsTouching[index] = false;
						FTouchEnd[index] = true;
						FTouchX[index] = Convert.ToInt16(bin[1]);
						FTouchY[index] = Convert.ToInt16(bin[2]);
						break;
					case "IP":
						FIpAddress[0] = bin[1];
						FIP[0] = true;
						break;
					default:
						break;
				}
				
				// Example: inputs "B 120 45 2" then "X 3" put words at Output 0–3 and 4–5, Bin
				// Size 4 and 2, and j ends at 6; touch slot 1 gets x 120 and y 45.
				j = j + bin.Length;
				FBinSize[i] = bin.Length;
			}
			
			// Trims Output to the words actually written, so with no input slices it ends empty.
			FOutput.SliceCount = j;
		}
		
		// logging
		void log(string s)
		{
            FLogger.Log(LogType.Debug, s);
        }
	}
}
