/*
 * Picks ports from the folder FormTest sets up through frmMain's context menu, appends bytes to a
 * .in file as incoming MIDI, and pumps the message loop until the labels or x.out show the effect.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using huskervu;

public class MidiTests : FormTest {
	[Fact]
	public void TheMenusListTheFolderPortsAndCheckTheChosenOne(){
		frmMain frm=Start();
		Menu menuInput=Item(frm.ContextMenu,"Midi Input");

		// Ports are listed in ordinal file-name order, so a comes before b although b.in was
		// written first, and none comes ahead of them.
		Assert.Equal(new[] { "none","a","b" },menuInput.MenuItems.Cast<MenuItem>().Select(m => m.Text));
		Assert.Equal(new[] { "none","x" },Item(frm.ContextMenu,"Midi Output").MenuItems.Cast<MenuItem>().Select(m => m.Text));
		Item(menuInput,"b").PerformClick();
		Assert.Equal(new[] { false,false,true },menuInput.MenuItems.Cast<MenuItem>().Select(m => m.Checked));
	}

	[Fact]
	public void ASysExOnTheOpenInputWritesItsTextAtItsPosition(){
		frmMain frm=Start();
		string sLine2=Line(frm,2);
		Item(Item(frm.ContextMenu,"Midi Input"),"a").PerformClick();

		Append("a.in",SysEx(0x12,0,"Hello"));
		Assert.True(Pump(() => Line(frm,1).StartsWith("Hello")));
		Assert.Equal(56,Line(frm,1).Length);
		Assert.Equal(sLine2,Line(frm,2));

		Append("a.in",SysEx(0x12,56,"World"));
		Assert.True(Pump(() => Line(frm,2).StartsWith("World")));
		Assert.StartsWith("Hello",Line(frm,1));
	}

	[Fact]
	public void OtherSysExAndTextPastTheEndLeaveTheLines(){
		frmMain frm=Start();
		Item(Item(frm.ContextMenu,"Midi Input"),"a").PerformClick();

		Append("a.in",SysEx(0x13,0,"Wrong"));
		// Position 108 plus five characters runs to 113, beyond the 112 that the two 56-character
		// lines hold, so this text is dropped.
		Append("a.in",SysEx(0x12,108,"12345"));
		Append("a.in",SysEx(0x12,56,"Right"));

		// The three messages are read in file order, so once Right shows, the two before it have
		// been handled.
		Assert.True(Pump(() => Line(frm,2).StartsWith("Right")));
		Assert.DoesNotContain("12345",Line(frm,2));
		Assert.DoesNotContain("Wrong",Line(frm,1));
		Assert.EndsWith(" huskervu*",Line(frm,1));
	}

	[Fact]
	public void NoneStopsReadingTheInput(){
		frmMain frm=Start();
		Menu menuInput=Item(frm.ContextMenu,"Midi Input");
		Item(menuInput,"a").PerformClick();
		Item(menuInput,"none").PerformClick();

		Append("a.in",SysEx(0x12,0,"Hello"));

		Assert.False(Pump(() => Line(frm,1).StartsWith("Hello"),500));
		Assert.True(Item(menuInput,"none").Checked);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void TheInputPassesThroughToTheOutputWhicheverWasChosenFirst(bool bOutputFirst){
		frmMain frm=Start();
		MenuItem menuInput=Item(Item(frm.ContextMenu,"Midi Input"),"b");
		MenuItem menuOutput=Item(Item(frm.ContextMenu,"Midi Output"),"x");
		(bOutputFirst ? menuOutput : menuInput).PerformClick();
		(bOutputFirst ? menuInput : menuOutput).PerformClick();

		// These bytes hold no F0, so only the pass-through can carry them to x.out.
		Append("b.in",0x90,0x3C,0x40);

		Assert.True(Pump(() => File.ReadAllBytes(Path.Combine(g_sPorts,"x.out")).SequenceEqual(new byte[] { 0x90,0x3C,0x40 })));
	}
}
