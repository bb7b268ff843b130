/*
 * Drives the running main window against real child processes and checks that its rows, log, sort
 * orders, row menus and idle-time count follow what those processes do. Each test gets a fresh app
 * from the Start call in the constructor, spawns processes under fresh names, acts through UI.Run
 * and reads through UI.Get. It polls with UI.WaitFor wherever the window only catches up on a
 * later pass.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using op;
using Xunit;

public class MainWindowTests : AppTest
{
	public MainWindowTests()
	{
		Start();
	}

	/// <summary>
	/// The log line must end in two spaces followed by the text, so a line for a name like "foo-x"
	/// does not count as a match for "x".
	/// </summary>
	private bool Logged(string text)
	{
		return Form1.log.Items.Cast<string>().Any(line => line.EndsWith("  " + text));
	}

	[Fact]
	public void ProcessGetsARowAndALogLineAndLosesThemWhenItEnds()
	{
		string name = NewName();
		Process p = Spawn(name);
		// Row(p) is read again on each poll because it is null until the window lists the process.
		UI.WaitFor(() => Row(p) != null && Row(p).prcName == name && Logged(name + " started"), "started");
		p.Kill();
		UI.WaitFor(() => Rows().All(r => r.prcID != p.Id) && Logged(name + " closed"), "closed");
	}

	[Fact]
	public void EachSortOrderOrdersTheListAndTheRowsFollow()
	{
		// Levels whose enum values are out of level order: Idle's is above Normal's, High's above both.
		RowAt(Spawn(NewName()), ProcessPriorityClass.Idle);
		RowAt(Spawn(NewName()), ProcessPriorityClass.High);
		string[] keys = { "CPU", "name", "id", "memory", "priority", "file" };
		foreach (string key in keys)
		{
			UI.Run(() =>
			{
				// The click and the order check share one UI.Run, so no other window pass can
				// reorder the list between them.
				Item(Field<ContextMenu>(app, "contextMenu1"), key).PerformClick();
				cPrcItem[] items = app.prcList.Cast<cPrcItem>().ToArray();
				for (int i = 1; i < items.Length; i++)
				{
					Assert.True(InOrder(key, items[i - 1], items[i]), key + " at " + i);
				}
			});
			// The rows are redrawn after the list changes, so this polls until the row ids match
			// the list ids in the same sequence.
			UI.WaitFor(() => Rows().Select(r => r.prcID).SequenceEqual(app.prcList.Cast<cPrcItem>().Select(item => item.id)), "rows by " + key);
		}
	}

	/// <summary>
	/// CPU and memory sort descending, while the other keys sort ascending. Ties pass for every key
	/// except id, which is unique. Priority compares prioToInt values, because comparing the enum
	/// would misorder the Idle and High rows spawned above.
	/// </summary>
	private static bool InOrder(string key, cPrcItem a, cPrcItem b)
	{
		CaseInsensitiveComparer text = new CaseInsensitiveComparer();
		switch (key)
		{
			case "CPU": return a.curCPU >= b.curCPU;
			case "name": return text.Compare(a.name, b.name) <= 0;
			case "id": return a.id < b.id;
			case "memory": return a.curMEM >= b.curMEM;
			case "priority": return Form1.fPrio.prioToInt(a.prio) <= Form1.fPrio.prioToInt(b.prio);
			default: return text.Compare(a.file, b.file) <= 0;
		}
	}

	[Fact]
	public void KillFromARowMenuEndsTheProcess()
	{
		Process p = Spawn(NewName());
		RowOf(p);
		UI.Run(() => Item(Row(p).ContextMenu, "kill process").PerformClick());
		Assert.True(Ended(p));
	}

	[Fact]
	public void SetPriorityFromARowMenuChangesTheClassAndTheRowFollows()
	{
		Process p = Spawn(NewName());
		RowOf(p);
		Assert.True(UI.Get(() => Item(Row(p).ContextMenu, "$03Normal").Checked));
		UI.Run(() => Item(Row(p).ContextMenu, "very Low (advanced)").PerformClick());
		// Refresh drops the Process object's cached values, so PriorityClass reports the level set
		// by the click.
		p.Refresh();
		Assert.Equal(ProcessPriorityClass.Idle, p.PriorityClass);
		// The icon and the checked item follow only on a later pass, so both are polled. imgPrio5
		// is the icon expected for Idle, which the menu calls very Low.
		UI.WaitFor(() => Row(p) != null && Field<System.Drawing.Image>(Row(p), "imgPrio") == Form1.imgPrio5 && Item(Row(p).ContextMenu, "very Low (advanced)").Checked, "icon");
		Assert.False(UI.Get(() => Item(Row(p).ContextMenu, "$03Normal").Checked));
	}

	[Fact]
	public void IdleTimeDoesNotJumpWhenAProcessCloses()
	{
		// Burns about a second of CPU, then waits on its input without using more.
		string name = NewName();
		File.WriteAllText("/tmp/" + name + ".sh", "i=0; while [ $i -lt 700000 ]; do i=$((i+1)); done; read x");
		Process p = Spawn(name, "/bin/dash", "/tmp/" + name + ".sh");
		RowOf(p);
		double used = 0;
		// Samples every 300 ms until the process has used at least 500 ms and two samples agree,
		// meaning it is blocked on read and its CPU total is final.
		for (double last = -1; used < 500 || used != last; System.Threading.Thread.Sleep(300))
		{
			last = used;
			p.Refresh();
			used = p.TotalProcessorTime.TotalMilliseconds;
		}
		// Both updates and idle readings run in one UI.Get, so no other window pass falls between
		// them.
		double jump = UI.Get(() =>
		{
			app.prcList.update();
			Stopwatch watch = Stopwatch.StartNew();
			double before = Form1.getIdle();
			p.Kill();
			Assert.True(Ended(p));
			app.prcList.update();
			double after = Form1.getIdle();
			// Subtracts the idle time that all cores could add over the elapsed span. For example,
			// 4 cores over 20 ms allow 80 ms, and anything beyond that counts as a jump.
			return after - before - Form1.coreCount * watch.Elapsed.TotalMilliseconds;
		});
		File.Delete("/tmp/" + name + ".sh");
		// With 1000 ms used, the jump must stay under 500 ms, so counting the closed process's CPU
		// time as idle would fail this check.
		Assert.True(jump < used / 2, "idle jumped by " + jump + " ms, the process had used " + used);
	}
}
