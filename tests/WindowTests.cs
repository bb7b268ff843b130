/*
 * Covers dragging a row onto the two manager forms, the opacity picked on a manager's header, the
 * details window opened from a row, and the trial period stored under Data. Drag and mouse events
 * are raised directly on the controls through Raise, not by real input. The trial test rewrites
 * the stored first-start ticks between restarts and deletes the file in finally.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using op;
using Xunit;

/// <summary>The drag of a row, the managers' header and the details behind the trial.</summary>
public class WindowTests : AppTest
{
	/// <summary>
	/// Holds the first start as DateTime ticks written as text.
	/// </summary>
	private static readonly string TrialFile = Path.Combine(Data, "firstStart.opDat");

	[Fact]
	public void RowDroppedOnEachManagerIsAddedAndSaved()
	{
		Start();
		string name = NewName();
		Process p = Spawn(name);
		RowAt(p, ProcessPriorityClass.AboveNormal);
		// The drop text as lItem_MouseMove builds it.
		string text = UI.Get(() => { lItem row = Row(p); return row.prcID + "}" + row.prcName + "}" + row.prcFile + "}" + Form1.fPrio.prioToInt(row.prcPrio) + "}" + row.prcTitle; });
		// Raises DragEnter and then DragDrop with the same event args, so anything recorded in
		// them on enter reaches the drop.
		Action<Form, string> drop = (form, data) =>
		{
			DragEventArgs e = new DragEventArgs(new DataObject(data), 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move);
			Raise(Find<ListView>(form), "OnDragEnter", e);
			Raise(Find<ListView>(form), "OnDragDrop", e);
		};

		// Text dragged from another program, passing over or dropped, is ignored.
		UI.Run(() =>
		{
			Raise(Find<ListView>(Form1.fPrio), "OnDragLeave", EventArgs.Empty);
			Raise(Find<ListView>(Form1.fBlack), "OnDragLeave", EventArgs.Empty);
			drop(Form1.fPrio, "plain text");
			// Has the four '}' fields of a row's text, but the first is not a process id and the
			// priority is a word rather than a number.
			drop(Form1.fPrio, "a}b}c}high");
			drop(Form1.fBlack, "plain text");
		});
		Assert.Equal(0, UI.Get(() => Find<ListView>(Form1.fPrio).Items.Count + Find<ListView>(Form1.fBlack).Items.Count));

		// AboveNormal is stored as 2, in both the image index and the file field.
		UI.Run(() => drop(Form1.fPrio, text));
		Assert.Equal(name + " 2", UI.Get(() => Find<ListView>(Form1.fPrio).Items[0].Text + " " + Find<ListView>(Form1.fPrio).Items[0].ImageIndex));
		Assert.Equal(new[] { name + "}/tmp/" + name + "}2" }, Lines(PrioFile));

		// Dropping on the blacklist also ends the process, which Ended confirms below.
		UI.Run(() => drop(Form1.fBlack, text));
		Assert.Equal(name, UI.Get(() => Find<ListView>(Form1.fBlack).Items[0].Text));
		Assert.Equal(new[] { name + "}/tmp/" + name }, Lines(BlackFile));
		Assert.True(Ended(p));
	}

	[Fact]
	public void OpacityPickedOnTheHeaderIsFadedTo()
	{
		Start();
		UI.Run(() =>
		{
			Form1.fBlack.Show();
			Item(Find<ioUiCore.cControlHeader>(Form1.fBlack).ContextMenu, "70 %").PerformClick();
		});
		// Opacity fades toward 0.7 over time, so it is polled with a small tolerance.
		UI.WaitFor(() => Math.Abs(Form1.fBlack.Opacity - 0.7) < 0.001, "opacity 70 %");
	}

	private static string Detail(Form details, string name)
	{
		// Returns the second column of the first row with that label. First throws if the label is
		// missing.
		return Find<ListView>(details).Items.Cast<ListViewItem>().First(i => i.Text == name).SubItems[1].Text;
	}

	[Fact]
	public void DoubleClickOnARowShowsTheProcessDetails()
	{
		Start();
		string name = NewName();
		Process p = Spawn(name);
		RowOf(p);
		UI.Run(() => Raise(Row(p), "OnDoubleClick", EventArgs.Empty));
		string[] shown = UI.Get(() =>
		{
			// Single throws unless exactly one details window is open.
			Form details = Application.OpenForms.OfType<formDetails>().Single();
			return new[] { Detail(details, "Id"), Detail(details, "Name"), Detail(details, "File") };
		});
		Assert.Equal(new[] { p.Id.ToString(), name, "/tmp/" + name }, shown);
	}

	[Fact]
	public void TrialCountsFromTheFirstStartAndThenDetailsOpenTheRegistration()
	{
		try
		{
			File.Delete(TrialFile);
			Start();
			Assert.False(Form1.expired);
			string first = File.ReadAllText(TrialFile);
			// The stored value must be ticks within a minute of now.
			Assert.True(Math.Abs(new DateTime(long.Parse(first)).Subtract(DateTime.Now).TotalMinutes) < 1);
			Stop();
			Start();
			// A second start keeps the first-start value instead of rewriting it.
			Assert.Equal(first, File.ReadAllText(TrialFile));
			Stop();

			// Ticks from 31 days ago make the trial count as expired.
			File.WriteAllText(TrialFile, DateTime.Now.AddDays(-31).Ticks.ToString());
			Start();
			Assert.True(Form1.expired);
			Process p = Spawn(NewName());
			RowOf(p);
			UI.Run(() => Item(Row(p).ContextMenu, "details").PerformClick());
			// Once expired, the details item opens the registration form and no details window.
			Assert.Equal("fRegInfo", UI.Get(() => string.Join(",", Application.OpenForms.Cast<Form>().Where(f => f is fRegInfo || f is formDetails).Select(f => f.Name))));
		}
		finally
		{
			File.Delete(TrialFile);
		}
	}
}
