/*
 * Renders one time window of an instruction sequence to a PNG. Each group gets a 25-pixel lane,
 * and time maps linearly to x between start and finish. Draw sets the shared fields (scale,
 * offset, group count, bitmap and graphics) that every private Draw* helper reads, so the helpers
 * only make sense inside a Draw call. It paints in layers: the lamp waveform line, full-height
 * bands coloured by the lit illuminations, reset rectangles, then load and clear rectangles, and
 * finally subsequence labels in a strip under the lanes. Helpers take times relative to the window
 * start and add mOffset back for their labels.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;

public class AsiSequenceDrawing
{
	/// <summary>
	/// One-shot flags. They are static, so each too-narrow warning prints once per process
	/// whichever instance triggers it, and nothing here resets them.
	/// </summary>
	private static bool mGroupClearWidthWarning = false;
	private static bool mGroupResetWidthWarning = false;
	private static bool mGroupLoadWidthWarning = false;
	private static bool mFastClearWidthWarning = false;
	private static bool mGroupLoadWithClearWidthWarning = false;
	private static bool mGlobalResetWidthWarning = false;
	private static bool mGlobalClearWidthWarning = false;
	private static bool mGlobalClearPlusResetWidthWarning = false;
	/// <summary>
	/// Shared static brush; Draw sets it to black when doReverse is set, else to white.
	/// </summary>
	private static SolidBrush textBrush = new System.Drawing.SolidBrush(System.Drawing.Color.White);
	/// <summary>
	/// These exist only inside Draw's using block; Draw disposes both before it returns.
	/// </summary>
	private Bitmap mBitmap;
	private Graphics mGraphics;
    /// <summary>
    /// Window length (finish - start). Helpers scale times by mBitmap.Width/mFramePeriod pixels per
    /// time unit.
    /// </summary>
    private double mFramePeriod;
    /// <summary>
    /// Window start. Helpers receive times with this subtracted and add it back when printing a
    /// label.
    /// </summary>
    private double mOffset;
    private int mNumGroups;
    /// <summary>
    /// Height of the lane area, 25 pixels per group. The bitmap is one font height taller, to hold
    /// the subsequence label strip.
    /// </summary>
    private int mHeight;

    /// <summary>
    /// Takes row (y) before col (x), the reverse of FillRectangle's argument order. A new brush is
    /// created and disposed on each call.
    /// </summary>
    private void DrawRectangle(int row, int col, int width, int height, Color color)
    {
	    using(SolidBrush brush = new SolidBrush(color))
		    mGraphics.FillRectangle(brush,col,row,width,height);
    }

    /// <summary>
    /// Always draws in yellow, in either colour mode; Draw uses it for the lamp waveform.
    /// </summary>
    private void DrawLine(int x1,int y1,int x2,int y2)
    {
	    mGraphics.DrawLine(System.Drawing.Pens.Yellow,new System.Drawing.Point(x1,y1),
						    new System.Drawing.Point(x2,y2));
    }

    /// <summary>
    /// Example: bitmap width 1000, period 10, start 2.5, duration 0.05 and group 2 of 2 give col
    /// 250, width 5, row 25 and height 25.
    /// </summary>
    private void DrawGroupReset(double start,double duration,int group)
    {
	    int col = (int)((mBitmap.Width/mFramePeriod)*(start));
	    int width = (int)((mBitmap.Width/mFramePeriod)*(duration));
	    int row = (mHeight/mNumGroups)*(group-1);
	    int height = mHeight/mNumGroups;
	    // A reset narrower than a pixel is widened to one; a zero duration stays zero pixels wide
	    // and gets no label.
	    if(width<1 && duration>0){
		    if(mGroupResetWidthWarning==false){
			    Console.WriteLine("WARNING: Width of group reset accounts for less than one pixel.\n" +
						    "         Defaulting group reset to exactly one pixel.");
			    mGroupResetWidthWarning=true;
		    }
		    width=1;
	    }
	    DrawRectangle(row,col,width,height,Color.FromArgb(255,128,0));
	    // The label sits one font height below the lane top, under the line that load names use.
	    // The time printed is absolute: start 0.5 with offset 0 prints ".50", because the format
	    // has no leading digit.
	    if(width!=0){
		    using(System.Drawing.Font font = new System.Drawing.Font("Arial", 7))
			    mGraphics.DrawString((start+mOffset).ToString(".00"), font,textBrush ,col, row+font.Height );
	    }
    }

    /// <summary>
    /// Widens even a zero duration to one pixel and always draws the label. FromArgb(255,255,128,0)
    /// is the same opaque orange as the group reset.
    /// </summary>
    private void DrawFastClearReset(double start,double duration,int group)
    {
	    int col = (int)((mBitmap.Width/mFramePeriod)*(start));
	    int width = (int)((mBitmap.Width/mFramePeriod)*(duration));
	    int row = (mHeight/mNumGroups)*(group-1);
	    int height = mHeight/mNumGroups;
	    if(width<1){
		    if(mFastClearWidthWarning==false){
			    Console.WriteLine("WARNING: Width of fast clear reset accounts for less than one pixel.\n" +
						    "         Defaulting fast clear reset to exactly one pixel.");
			    mFastClearWidthWarning=true;
		    }
		    width=1;
	    }
	    DrawRectangle(row,col,width,height,Color.FromArgb(255,255,128,0));
	    using(System.Drawing.Font font = new System.Drawing.Font("Arial", 7))
		    mGraphics.DrawString((start+mOffset).ToString(".00"), font,textBrush ,col, row+font.Height );
    }

    /// <summary>
    /// Fills the group's lane in opaque sea green and writes the bitmap name at the rectangle's
    /// top-left corner.
    /// </summary>
    private void DrawGroupLoad(double start,double duration,int group,string description)
    {
	    int col = (int)((mBitmap.Width/mFramePeriod)*(start));
	    int width = (int)((mBitmap.Width/mFramePeriod)*(duration));
	    int row = (mHeight/mNumGroups)*(group-1);
	    int height = mHeight/mNumGroups;
	    if(width<1){
		    if(mGroupLoadWidthWarning==false){
			    Console.WriteLine("WARNING: Width of group load accounts for less than one pixel.\n" +
						    "WARNING: Defaulting group load to exactly one pixel.");
			    mGroupLoadWidthWarning=true;
		    }
		    width=1;
	    }
	    DrawRectangle(row,col,width,height,Color.FromArgb(255,Color.SeaGreen));
	    using(System.Drawing.Font font = new System.Drawing.Font("Arial", 7))
		    mGraphics.DrawString(description , font,textBrush ,col, row);
    }

    /// <summary>
    /// Draws a staircase across all lanes: lane i is shifted right by (i-1) widths. For example, a
    /// start col of 100 and a width of 10 put lanes 1 to 3 at 100, 110 and 120.
    /// </summary>
    private void DrawFullLoad(double start,double duration,string description)
    {
	    for(int i=1;i<=mNumGroups;i++){
		    int width = (int)((mBitmap.Width/mFramePeriod)*(duration));
		    // col uses the width from before the one-pixel widening below, so a zero width stacks
		    // every lane at the same column.
		    int col = (int)((mBitmap.Width/mFramePeriod)*(start) + (i-1)*width);
		    int row = (mHeight/mNumGroups)*(i-1);
		    int height = mHeight/mNumGroups;
		    if(width<1){
			    if(mGroupLoadWidthWarning==false){
				    Console.WriteLine("WARNING: Width of group load accounts for less than one pixel.\n" +
						    "WARNING: Defaulting group load to exactly one pixel.");
				    mGroupLoadWidthWarning=true;
			    }
			    width=1;
		    }
		    DrawRectangle(row,col,width,height,Color.FromArgb(255,Color.Lime));
		    using(System.Drawing.Font font = new System.Drawing.Font("Arial", 7))
			    mGraphics.DrawString(description , font,textBrush ,col, row);
	    }
    }

    /// <summary>
    /// Draw passes clearTime divided by the group count as the duration. This helper draws no
    /// label.
    /// </summary>
    private void DrawGroupClear(double start,double duration,int group)
    {
	    int col = (int)((mBitmap.Width/mFramePeriod)*(start));
	    int width = (int)((mBitmap.Width/mFramePeriod)*(duration));
	    int row = (mHeight/mNumGroups)*(group-1);
	    int height = mHeight/mNumGroups;
	    if(width<1){
		    if(mGroupClearWidthWarning==false){
			    Console.WriteLine("WARNING: Width of group clear accounts for less than one pixel.\n" +
						    "         Defaulting group clear to exactly one pixel.");
			    mGroupClearWidthWarning=true;
		    }
		    width=1;
	    }
	    DrawRectangle(row,col,width,height,Color.Blue);
    }

    /// <summary>
    /// Uses the same geometry and label position as DrawGroupLoad, in dark green.
    /// </summary>
    private void DrawGroupLoadWithClear(double start,double duration,int group,
						    string description)
    {
	    int col = (int)((mBitmap.Width/mFramePeriod)*(start));
	    int width = (int)((mBitmap.Width/mFramePeriod)*(duration));
	    int row = (mHeight/mNumGroups)*(group-1);
	    int height = mHeight/mNumGroups;
	    if(width<1){
		    if(mGroupLoadWithClearWidthWarning==false){
			    Console.WriteLine("WARNING: Width of group load with clear accounts for less than one pixel.\n" +
						    "         Defaulting group load with clear to exactly one pixel.");
			    mGroupLoadWithClearWidthWarning=true;
		    }
		    width=1;
	    }
	    DrawRectangle(row,col,width,height,Color.DarkGreen);
	    using(System.Drawing.Font font = new System.Drawing.Font("Arial", 7))
		    mGraphics.DrawString(description , font,textBrush ,col, row);
    }

    /// <summary>
    /// Spans every lane from row 0. The label goes one font height down, the same place group
    /// resets use.
    /// </summary>
    private void DrawGlobalReset(double start,double duration)
    {
	    int col = (int)((mBitmap.Width/mFramePeriod)*(start));
	    int width = (int)((mBitmap.Width/mFramePeriod)*(duration));
	    int row = 0;
	    int height = mHeight;
	    if(width<1){
		    if(mGlobalResetWidthWarning==false){
			    Console.WriteLine("WARNING: Width of global reset accounts for less than one pixel.\n" +
						    "         Defaulting global reset to exactly one pixel.");
			    mGlobalResetWidthWarning=true;
		    }
		    width=1;
	    }
	    DrawRectangle(row,col,width,height,Color.FromArgb(255,128,0));
	    using(System.Drawing.Font font = new System.Drawing.Font("Arial", 7))
		    mGraphics.DrawString((start+mOffset).ToString(".00"), font,textBrush ,col, font.Height );
    }

    /// <summary>
    /// Draws a full-height blue bar with no label.
    /// </summary>
    private void DrawGlobalClear(double start,double duration)
    {
	    int col = (int)((mBitmap.Width/mFramePeriod)*(start));
	    int width = (int)((mBitmap.Width/mFramePeriod)*(duration));
	    int row = 0;
	    int height = mHeight;
	    if(width<1){
		    if(mGlobalClearWidthWarning==false){
			    Console.WriteLine("WARNING: Width of global clear reset accounts for less than one pixel.\n" +
						    "         Defaulting global clear reset to exactly one pixel.");
			    mGlobalClearWidthWarning=true;
		    }
		    width=1;
	    }
	    DrawRectangle(row,col,width,height,Color.Blue);
    }

    /// <summary>
    /// The label goes two font heights down, below where a global reset label at the same time
    /// would sit.
    /// </summary>
    private void DrawGlobalClearPlusReset(double start,double duration)
    {
	    int col = (int)((mBitmap.Width/mFramePeriod)*(start));
	    int width = (int)((mBitmap.Width/mFramePeriod)*(duration));
	    int row = 0;
	    int height = mHeight;
	    if(width<1){
		    if(mGlobalClearPlusResetWidthWarning==false){
			    Console.WriteLine("WARNING: Width of gc+ reset accounts for less than one pixel.\n" +
						    "         Defaulting gc+ reset to exactly one pixel.");
			    mGlobalClearPlusResetWidthWarning=true;
		    }
		    width=1;
	    }
	    DrawRectangle(row,col,width,height,Color.FromArgb(255,128,0));
	    using(System.Drawing.Font font = new System.Drawing.Font("Arial", 7))
		    mGraphics.DrawString((start+mOffset).ToString(".00"), font,textBrush ,col, font.Height*2 );
    }

	/// <summary>
	/// resolution is pixels per time unit: the bitmap width is (int)((finish - start) *
	/// resolution), so 10 units at 100 gives 1000 px. finish must exceed start by enough to give a
	/// positive width, which Bitmap requires. doReverse selects a white background.
	/// </summary>
	public void Draw(	AsiInstructionCollection instructions,
		AsiInputFile inputFile,
		double resetSequenceTime,
		string filename,
		double start,
		double finish,
		double resolution,
		bool doReverse)
	{

		mFramePeriod = finish - start;

		// Find number of groups
		mNumGroups = 1;
		// The group count is the highest group number seen on any instruction with a group, and is
		// at least 1 even when there are none.
		int nG = 0;
		foreach(AsiInstruction i in instructions) {
			if(i is AsiGroupLoadMemoryInstruction) {
				nG = (i as AsiGroupLoadMemoryInstruction).Group;
			} else if(i is AsiGroupClearMemoryInstruction) {
				nG = (i as AsiGroupClearMemoryInstruction).Group;
			} else if(i is AsiGroupLoadWithEmbeddedClearMemoryInstruction) {
				nG = (i as AsiGroupLoadWithEmbeddedClearMemoryInstruction).Group;
			} else if(i is AsiGroupResetInstruction) {
				nG = (i as AsiGroupResetInstruction).Group;
			} else if(i is AsiFastClearResetInstruction) {
				nG = (i as AsiFastClearResetInstruction).Group;
			} else {
				nG = 0;
			}
			mNumGroups = (nG > mNumGroups)?nG:mNumGroups;
		}

		// Example: a highest group number of 4 gives a 100-pixel lane area.
		mHeight = mNumGroups*25;
		// This font sets the height of the label strip and is used for the subsequence labels. It
		// is disposed near the end of Draw.
		System.Drawing.Font font = new System.Drawing.Font("Arial", 7);

		using(mBitmap = new Bitmap((int)(mFramePeriod*resolution),mHeight+font.Height)) {

			mGraphics = Graphics.FromImage(mBitmap);

			if(doReverse) {
				mGraphics.Clear(Color.White);
				textBrush.Color = System.Drawing.Color.Black;
			} else {
				mGraphics.Clear(Color.Black);
				textBrush.Color = System.Drawing.Color.White;
			}

			mOffset = start;

			// A negative reset time becomes 0, which DrawGroupReset then draws as a zero-width,
			// unlabelled rectangle.
			if(resetSequenceTime<0) {
				Console.WriteLine("WARNING: RESET_SEQUENCE_TIME is not valid. Group resets will not be drawn.");
				resetSequenceTime = 0;
			}

			// A missing parameter defaults to 0. The warnings below only report this; drawing goes
			// on with that value.
			double clearTime=0;
			if(inputFile.Parameters.ContainsKey("CLEAR_TIME")){
				clearTime = inputFile.Parameters["CLEAR_TIME"];
			}
			if(clearTime<=0) {
				Console.WriteLine("WARNING: CLEAR_TIME is not valid. Clear instructions will not be drawn.");
			}

			double groupLoadTime = (inputFile.Parameters.ContainsKey("GROUP_LOAD_TIME"))? inputFile.Parameters["GROUP_LOAD_TIME"] : 0;
			if(groupLoadTime<=0) {
				Console.WriteLine("WARNING: GROUP_LOAD_TIME is not valid. Group loads will not be drawn.");
			}

			double fastClearResetTime=0;
			if(inputFile.Parameters.ContainsKey("FC_RESET_SEQUENCE_TIME")){
				fastClearResetTime = inputFile.Parameters["FC_RESET_SEQUENCE_TIME"];
			}
			if(fastClearResetTime<=0) {
				Console.WriteLine("WARNING: FC_RESET_SEQUENCE_TIME is not valid. Fast clear resets will not be drawn.");
			}

			// These are three maps keyed by illumination name: the start of the current lit period
			// (-1 when off), a packed colour int read by Color.FromArgb, and the aux bit number.
			// Only names present in both IllumAuxs and IllumRgbs are kept. Walking the smaller map
			// and probing the other gives the same set either way.
			ParameterDictionary auxEnableTimes = new ParameterDictionary();
			BitmapDictionary auxEnableColors = new BitmapDictionary();
			BitmapDictionary auxEnableBits = new BitmapDictionary();
			if(inputFile.IllumAuxs.Count <= inputFile.IllumRgbs.Count) {
				foreach(DictionaryEntry i in inputFile.IllumAuxs) {
					if(inputFile.IllumRgbs.ContainsKey((string)i.Key)){
						auxEnableTimes.Add((string)i.Key,-1);
						auxEnableColors.Add((string)i.Key,inputFile.IllumRgbs[(string)i.Key]);
						auxEnableBits.Add((string)i.Key,inputFile.IllumAuxs[(string)i.Key]);
					}
				}
			} else {
				foreach(DictionaryEntry i in inputFile.IllumRgbs) {
					if(inputFile.IllumAuxs.ContainsKey((string)i.Key)){
						auxEnableTimes.Add((string)i.Key,-1);
						auxEnableColors.Add((string)i.Key,inputFile.IllumRgbs[(string)i.Key]);
						auxEnableBits.Add((string)i.Key,inputFile.IllumAuxs[(string)i.Key]);
					}
				}
			}

			// After this pass, each illumination holds the state set by the last reset in the list
			// that carries an Smsk mask: 0 (lit from time 0) when its bit is set, or -1 when it is
			// clear. Resets without such a mask report -1 and change nothing.
			for(int i=0;i<instructions.Count;i++) {
				AsiInstruction ins = instructions[i];
				if(ins is AsiResetInstruction) {
					AsiResetInstruction rstIns = (AsiResetInstruction)ins;
					foreach(DictionaryEntry j in auxEnableBits) {
						// Initialize all the illums to start
						int bit = (int)j.Value;
						int enableStatus = rstIns.AuxInstructions.IsBitEnabled(bit);
						string name = (string)j.Key;
						if(enableStatus==0) {
							auxEnableTimes[name]=-1;
						} else if(enableStatus==1) {
							auxEnableTimes[name]=0;
						}
					}
				}
			}

			// Each pair of consecutive points gives one segment, so fewer than two points draw
			// nothing. In a 100-pixel-high bitmap, amplitude 0.5 maps to y 75.
			ArrayList lampPoints = inputFile.LampPoints;
			for(int i=0;i<lampPoints.Count-1;i++) {
				double time = ((LampWaveformPoint)lampPoints[i]).Time;
				double amp = ((LampWaveformPoint)lampPoints[i]).Amplitude;
				double nextamp = ((LampWaveformPoint)lampPoints[i+1]).Amplitude;
				double duration = ((LampWaveformPoint)lampPoints[i+1]).Time - ((LampWaveformPoint)lampPoints[i]).Time;
				// col subtracts mOffset because lamp point times are absolute, like instruction
				// times.
				int col = (int)((mBitmap.Width/mFramePeriod)*(time-mOffset));
				int width = (int)((mBitmap.Width/mFramePeriod)*(duration));

				// Amplitude 0 lands on the bottom edge and amplitude 2 on the top.
				DrawLine(col,(int)(mBitmap.Height-(mBitmap.Height/2.0)*(amp))
					,col+width,(int)(mBitmap.Height-(mBitmap.Height/2.0)*(nextamp)));
			}

			// This pass turns bit changes into bands. When an illumination switches off (status 0
			// while lit) or on (status 1 while off), the band for the set lit so far closes at
			// this reset. All lit entries are summed into one colour and their starts are moved to
			// now, so the next band begins here. The switching entry is then set to -1 (off) or to
			// now (on).
			for(int i=0;i<instructions.Count;i++) {
				AsiInstruction ins = instructions[i];
				if(ins is AsiResetInstruction) {
					AsiResetInstruction rstIns = (AsiResetInstruction)ins;
					foreach(DictionaryEntry k in auxEnableBits) {
						int enableStatus = rstIns.AuxInstructions.IsBitEnabled((int)k.Value);
						if(enableStatus==0 && auxEnableTimes[(string)k.Key]>=0) {
							int r=0,g=0,b=0;
							// time ends up as the start of the last summed entry in enumeration
							// order. Every change moves all lit entries to the same time, so when
							// resets come in time order they share one start.
							double time=-1;
							foreach(DictionaryEntry j in auxEnableColors) {
								if(auxEnableTimes[(string)j.Key]<=rstIns.AbsoluteTime && auxEnableTimes[(string)j.Key]>=0) {
									time = auxEnableTimes[(string)j.Key];
									Color color = Color.FromArgb(auxEnableColors[(string)j.Key]);
									r+=color.R;
									g+=color.G;
									b+=color.B;
									auxEnableTimes[(string)j.Key]= rstIns.AbsoluteTime;
								}
							}
							auxEnableTimes[(string)k.Key]=-1;
							if(time>=0) {
								// Channels are clamped after summing: (255,0,0) plus (200,100,0)
								// gives (455,100,0), which is drawn as (255,100,0).
								r = (r>255)?255:r;
								g = (g>255)?255:g;
								b = (b>255)?255:b;
								double t2 = rstIns.AbsoluteTime;
								// && binds tighter than ||, so the band is skipped when it ends
								// before the window or when both its ends lie after the window.
								// Otherwise it is trimmed to the window start, or failing that to
								// the window end.
								if(rstIns.AbsoluteTime<start || rstIns.AbsoluteTime>finish && time>finish) {
									;
								} else {
									if(rstIns.AbsoluteTime>=start && time<start) {
										time = start;
									} else if(rstIns.AbsoluteTime>finish && time<=finish) {
										t2 = finish;
									}
									int col = (int)((mBitmap.Width/mFramePeriod)*(time-mOffset));
									int width = (int)((mBitmap.Width/mFramePeriod)*(t2-time));
									int row = 0;
									int height = mBitmap.Height;
									DrawRectangle(row,col,width,height,Color.FromArgb(r,g,b));
								}
							}
						} else if(enableStatus==1 && auxEnableTimes[(string)k.Key]<0) {
							// Switching on closes the band of whatever was lit before. k is still
							// -1 here, so its own colour is not in this sum.
							int r=0,g=0,b=0;
							double time=-1;
							foreach(DictionaryEntry j in auxEnableColors) {
								if(auxEnableTimes[(string)j.Key]<=rstIns.AbsoluteTime && auxEnableTimes[(string)j.Key]>=0) {
									time = auxEnableTimes[(string)j.Key];
									Color color = Color.FromArgb(auxEnableColors[(string)j.Key]);
									r+=color.R;
									g+=color.G;
									b+=color.B;
									auxEnableTimes[(string)j.Key]= rstIns.AbsoluteTime;
								}
							}
							auxEnableTimes[(string)k.Key]=rstIns.AbsoluteTime;
							if(time>=0) {
								r = (r>255)?255:r;
								g = (g>255)?255:g;
								b = (b>255)?255:b;
								double t2 = rstIns.AbsoluteTime;
								// This is the same window test as in the off branch, written as
								// two separate cases.
								if(rstIns.AbsoluteTime<start) {
									;
								} else if(rstIns.AbsoluteTime>finish && time>finish) {
									;
								} else {
									if(rstIns.AbsoluteTime>=start && time<start) {
										time = start;
									} else if(rstIns.AbsoluteTime>finish && time<=finish) {
										t2 = finish;
									}
									int col = (int)((mBitmap.Width/mFramePeriod)*(time-mOffset));
									int width = (int)((mBitmap.Width/mFramePeriod)*(t2-time));
									int row = 0;
									int height = mBitmap.Height;
									DrawRectangle(row,col,width,height,Color.FromArgb(r,g,b));
								}
							}
						}
					}
				}
			}

			// Illuminations still lit after the last reset are drawn as one band to the window
			// edge. time2 is the last lit entry's start, or the window start if that is earlier.
			int r2=0,g2=0,b2=0;
			double time2=-1;
			foreach(DictionaryEntry j in auxEnableTimes) {
				if((double)j.Value>=0) {
					time2 = auxEnableTimes[(string)j.Key];
					Color color = Color.FromArgb(auxEnableColors[(string)j.Key]);
					r2+=color.R;
					g2+=color.G;
					b2+=color.B;
				}
			}
			// Nothing is drawn when no illumination is lit, or when the lit period starts after
			// finish.
			if(time2>=0 && time2<=finish) {
				if(time2<start) {
					time2 = start;
				}
				r2 = (r2>255)?255:r2;
				g2 = (g2>255)?255:g2;
				b2 = (b2>255)?255:b2;
				int col = (int)((mBitmap.Width/mFramePeriod)*(time2-mOffset));
				// The band runs to the window's end.
				int width = (int)((mBitmap.Width/mFramePeriod)*(finish-time2));
				int row = 0;
				int height = mBitmap.Height;
				DrawRectangle(row,col,width,height,Color.FromArgb(r2,g2,b2));
			}

			// Resets are drawn first; the next loop paints loads and clears over them. Walking
			// back from the end, the loop skips instructions after finish and stops at the first
			// one before start. Instructions must therefore be in ascending AbsoluteTime order, or
			// in-window ones placed earlier are missed.
			for(int i=instructions.Count-1;i>=0;i--) {
				AsiInstruction ins = instructions[i];
				double time = ins.AbsoluteTime;
				if(time>finish){
					continue;
				}
				if(time<start){
					break;
				}
				if(ins is AsiGroupResetInstruction) {
					DrawGroupReset(time-mOffset,resetSequenceTime,(ins as AsiGroupResetInstruction).Group);
				} else if(ins is AsiGlobalResetInstruction) {
					DrawGlobalReset(time-mOffset,resetSequenceTime);
				} else if(ins is AsiGlobalClearPlusResetInstruction) {
					// Global clear plus reset is sized by CLEAR_TIME, not by the reset sequence
					// time.
					DrawGlobalClearPlusReset(time-mOffset,clearTime);
				} else if(ins is AsiFastClearResetInstruction) {
					DrawFastClearReset(time-mOffset,fastClearResetTime,(ins as AsiFastClearResetInstruction).Group);
				}

			}
			// This uses the same backward window walk as the reset loop.
			for(int i=instructions.Count-1;i>=0;i--) {
				AsiInstruction ins = instructions[i];
				double time = ins.AbsoluteTime;
				if(time>finish){
					continue;
				}
				if(time<start){
					break;
				}
				if(ins is AsiGlobalClearMemoryInstruction){
					DrawGlobalClear(time-mOffset,clearTime);

				}else if(ins is AsiGroupLoadMemoryInstruction) {
					string name = inputFile.Bitmaps.ReverseLookup((ins as AsiGroupLoadMemoryInstruction).Bit);
					// A bit with no bitmap name comes back as "?" and is labelled with its number
					// instead.
					if(name=="?") {
						name = (ins as AsiGroupLoadMemoryInstruction).Bit.ToString();
					}
					DrawGroupLoad(time-mOffset,groupLoadTime,(ins as AsiGroupLoadMemoryInstruction).Group,name);

				} else if(ins is AsiFullLoadMemoryInstruction) {
					string name = inputFile.Bitmaps.ReverseLookup((ins as AsiFullLoadMemoryInstruction).Bit);
					if(name=="?") {
						name = (ins as AsiFullLoadMemoryInstruction).Bit.ToString();
					}
					DrawFullLoad(time-mOffset,groupLoadTime,name);

				} else if(ins is AsiGroupLoadWithEmbeddedClearMemoryInstruction) {
					string name = inputFile.Bitmaps.ReverseLookup((ins as AsiGroupLoadWithEmbeddedClearMemoryInstruction).Bit);
					if(name=="?") {
						name = (ins as AsiGroupLoadWithEmbeddedClearMemoryInstruction).Bit.ToString();
					}
					DrawGroupLoadWithClear(time-mOffset,groupLoadTime,(ins as AsiGroupLoadWithEmbeddedClearMemoryInstruction).Group,name);

				} else if(ins is AsiGroupClearMemoryInstruction) {
					// Example: a CLEAR_TIME of 0.4 with 4 groups draws a clear 0.1 time units
					// wide.
					DrawGroupClear(time-mOffset,clearTime/mNumGroups,(ins as AsiGroupClearMemoryInstruction).Group);
				}

			}
			// Subsequence labels go in the strip under the lanes, numbered from 0 in collection
			// order. Dark red is used against the white background.
			int si = 0;
			SolidBrush labelBrush;
			if(doReverse){
				labelBrush = new SolidBrush(Color.DarkRed);
			}else{
				labelBrush = new SolidBrush(Color.Red);
			}
			foreach(AsiInputSubsequence f in inputFile.Subsequences) {
				// Only x depends on the subsequence; every label's y puts its text just above the
				// bitmap's bottom edge.
				int col = (int)((mBitmap.Width/mFramePeriod)*(f.BeginTime-mOffset));
				mGraphics.DrawString("[" + si + "] " + f.BitPattern , font,
					labelBrush ,
					col,
					mBitmap.Height-1-font.Height );
				si++;
			}
			// The image is always written as PNG, whatever extension filename has.
			mBitmap.Save(filename,System.Drawing.Imaging.ImageFormat.Png);
			labelBrush.Dispose();
			font.Dispose();
			mGraphics.Dispose();
		}
	}
}
