/*
 * Checks the blacklist and priority-manager windows: adding entries from a row menu, the list
 * files behind them, and names that are blocked from being killed. It also covers the remove and
 * close buttons, and a stored priority being applied to new processes of a name. Tests write
 * BlackFile or PrioFile before calling Start when a list must be loaded at startup, so there is no
 * constructor. Each file line joins the name, the path and, for priorities, a number with '}'
 * separators.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using op;
using Xunit;

public class ManagerTests : AppTest
{
	/// <summary>
	/// Both properties look the ListView up on every read, so they follow whichever form Form1
	/// holds after a restart.
	/// </summary>
	private static ListView BlackList { get { return Find<ListView>(Form1.fBlack); } }
	private static ListView PrioList { get { return Find<ListView>(Form1.fPrio); } }

	private static ProcessPriorityClass PriorityOf(Process p)
	{
		// Process caches PriorityClass after its first read, so it is refreshed first.
		p.Refresh();
		return p.PriorityClass;
	}

	[Fact]
	public void KillAndBlacklistFromARowMenuKillsItNowAndWhenItStartsAgain()
	{
		Start();
		string name = NewName();
		Process p = Spawn(name);
		RowOf(p);
		// Killed, as the entry's picture says until a later pass finds it not running.
		Assert.Equal(2, UI.Get(() =>
		{
			Item(Row(p).ContextMenu, "kill and add to blacklist").PerformClick();
			// The image index is read in the same UI.Get as the click, before any later pass can
			// change it.
			return BlackList.Items[0].ImageIndex;
		}));
		Assert.True(UI.Get(() => Form1.fBlack.Visible));
		// A blacklist line holds the name and full path joined by '}', with no priority field.
		Assert.Equal(new[] { name + "}/tmp/" + name }, Lines(BlackFile));
		Assert.True(Ended(p));

		// Started beside another program, it is killed in the middle of the pass that finds them
		// both, and the pass goes on.
		Process other = null, again = null;
		UI.Run(() =>
		{
			other = Spawn(NewName());
			again = Spawn(name);
			app.prcList.update();
		});
		Assert.True(Ended(again));
		Assert.True(UI.Get(() => app.prcList.Cast<cPrcItem>().Any(item => item.id == other.Id)));
		// Ticking the checkbox makes the entry be checked again. With the process gone, its
		// picture drops to index 0.
		UI.Run(() => Find<CheckBox>(Form1.fBlack).Checked = true);
		Assert.Equal(0, UI.Get(() => BlackList.Items[0].ImageIndex));
	}

	[Fact]
	public void SystemNamesAreBlockedUnlessAllowedAndTheProgramsOwnNameAlways()
	{
		// Were the rule broken, this would kill the program wherever it runs here.
		Assert.Empty(Process.GetProcessesByName("io_op06"));
		// Both names are loaded at Start with a bare file name as their path.
		File.WriteAllText(BlackFile, "smss}smss.exe\nio_op06}io_op06.exe\n");
		Start();
		// Renders an entry as its image index and colour name, for example "1 Crimson" for a
		// blocked entry.
		Func<int, string> state = i => UI.Get(() => BlackList.Items[i].ImageIndex + " " + BlackList.Items[i].ForeColor.Name);
		Assert.Equal("1 Crimson", state(0));
		Assert.Equal("1 Crimson", state(1));
		// Ticking the checkbox lets smss through, shown as "0 Black", while io_op06 stays blocked.
		UI.Run(() => Find<CheckBox>(Form1.fBlack).Checked = true);
		Assert.Equal("0 Black", state(0));
		Assert.Equal("1 Crimson", state(1));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void RemoveSelectionRemoveAllAndCloseKeepListAndFileAlike(bool blacklist)
	{
		// Runs once per list. The priority lines get a "}3" field that blacklist lines lack.
		string file = blacklist ? BlackFile : PrioFile;
		string[] names = { NewName(), NewName(), NewName() };
		File.WriteAllLines(file, names.Select(n => n + "}/tmp/" + n + (blacklist ? "" : "}3")));
		Start();
		Func<Form> form = () => blacklist ? (Form)Form1.fBlack : Form1.fPrio;
		Func<string[]> shown = () => UI.Get(() => Find<ListView>(form()).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());

		// Close hides the form, and showing it again still lists all three names.
		UI.Run(() => { form().Show(); Button(form(), "Close").PerformClick(); });
		Assert.False(UI.Get(() => form().Visible));
		UI.Run(() => form().Show());
		Assert.Equal(names, shown());

		// With nothing selected, Remove Selection leaves both the list and the file unchanged.
		UI.Run(() => Button(form(), "Remove Selection").PerformClick());
		Assert.Equal(names, shown());
		Assert.Equal(3, Lines(file).Length);

		UI.Run(() =>
		{
			Find<ListView>(form()).Items[1].Selected = true;
			Button(form(), "Remove Selection").PerformClick();
		});
		string[] left = { names[0], names[2] };
		Assert.Equal(left, shown());
		// Compares only the name field of each line, and the file order must match the list.
		Assert.Equal(left, Lines(file).Select(l => l.Split('}')[0]));

		// Restarting reloads from the file, which proves the removal was saved and not only shown.
		Stop();
		Start();
		Assert.Equal(left, shown());
		UI.Run(() => { form().Show(); Button(form(), "Remove All").PerformClick(); });
		Assert.Empty(shown());
		Assert.Empty(Lines(file));
	}

	[Fact]
	public void AddToPriorityManagerFromARowMenuKeepsTheCurrentPriority()
	{
		Start();
		string name = NewName();
		Process p = Spawn(name);
		// BelowNormal is stored as 4, both as the image index and as the file's priority field.
		RowAt(p, ProcessPriorityClass.BelowNormal);
		UI.Run(() => Item(Row(p).ContextMenu, "add to priority manager").PerformClick());
		Assert.True(UI.Get(() => Form1.fPrio.Visible));
		Assert.Equal(name + " 4", UI.Get(() => PrioList.Items[0].Text + " " + PrioList.Items[0].ImageIndex));
		Assert.Equal(new[] { name + "}/tmp/" + name + "}4" }, Lines(PrioFile));
	}

	[Fact]
	public void PriorityManagerMenuSetsAPermanentPriority()
	{
		string name = NewName();
		string bare = NewName();
		// The file has one complete line, a blank line and a line without priority. The processes
		// are spawned before Start so that startup meets them already running.
		File.WriteAllText(PrioFile, name + "}/tmp/" + name + "}3\n\n" + bare + "}/tmp/" + bare + "\n");
		Process first = Spawn(name);
		Process other = Spawn(bare);
		Start();
		// A blank line and a line without its priority are skipped, not applied as RealTime.
		Assert.Equal(1, UI.Get(() => PrioList.Items.Count));
		Assert.Equal(ProcessPriorityClass.Normal, PriorityOf(other));
		UI.Run(() => Form1.fPrio.Show());
		ContextMenu menu = UI.Get(() => PrioList.ContextMenu);
		// Raises OnPopup, then reports the first item's text and whether Set Priority is visible.
		Func<string> popup = () => UI.Get(() =>
		{
			Raise(menu, "OnPopup", EventArgs.Empty);
			return menu.MenuItems[0].Text + " " + Item(menu, "Set Priority").Visible;
		});
		Assert.Equal("<Nothing Selected False", popup());
		UI.Run(() => PrioList.Items[0].Selected = true);
		Assert.Equal("<" + name + " True", popup());

		// Picking a level applies it to the running process at once and rewrites the file line,
		// using 1 for High.
		UI.Run(() => Item(menu, "very High (advanced)").PerformClick());
		Assert.Equal(ProcessPriorityClass.High, PriorityOf(first));
		Assert.Equal(2, UI.Get(() => PrioList.Items[0].StateImageIndex));
		Assert.Equal(new[] { name + "}/tmp/" + name + "}1" }, Lines(PrioFile));

		first.Kill();
		Assert.True(Ended(first));
		// A new process with the same name must get High from the stored entry, with no menu
		// action.
		Process again = Spawn(name);
		UI.WaitFor(() => PriorityOf(again) == ProcessPriorityClass.High, "applied to the new process");
		again.Kill();
		Assert.True(Ended(again));
		// Picking the Normal item again resets the state image to 0.
		UI.Run(() => Item(menu, "$03Normal").PerformClick());
		Assert.Equal(0, UI.Get(() => PrioList.Items[0].StateImageIndex));
	}
}
