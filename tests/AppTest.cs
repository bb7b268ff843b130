using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using op;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs everything of Windows Forms on one thread with a message loop, as the program does.
/// </summary>
public static class UI
{
	private static Control invoker;

	static UI()
	{
		// The thread may not touch this class's fields while this constructor runs.
		ManualResetEvent ready = new ManualResetEvent(false);
		Control control = null;
		Thread thread = new Thread(() =>
		{
			control = new Control();
			IntPtr handle = control.Handle;
			ready.Set();
			Application.Run();
		});
		thread.IsBackground = true;
		thread.SetApartmentState(ApartmentState.STA);
		thread.Start();
		ready.WaitOne();
		invoker = control;
	}

	public static T Get<T>(Func<T> read)
	{
		T result = default(T);
		Exception error = null;
		invoker.Invoke((MethodInvoker)delegate
		{
			try { result = read(); } catch (Exception e) { error = e; }
		});
		if (error != null) throw new Exception("on the UI thread: " + error.Message, error);
		return result;
	}

	public static void Run(Action act)
	{
		Get(() => { act(); return 0; });
	}

	public static void WaitFor(Func<bool> done, string what, int seconds = 20)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!Get(done))
		{
			if (watch.Elapsed.TotalSeconds > seconds) throw new TimeoutException(what);
			Thread.Sleep(100);
		}
	}
}

/// <summary>
/// Each test starts the program as Main does, with empty lists unless it writes its own, and ends
/// it and every process it started.
/// </summary>
public abstract class AppTest : IDisposable
{
	protected static readonly string Data = Path.Combine(Application.StartupPath, "data");
	protected static readonly string BlackFile = Path.Combine(Data, "blacklist.opBlst");
	protected static readonly string PrioFile = Path.Combine(Data, "prioList.opPlst");
	protected Form1 app;
	private List<string> copies = new List<string>();
	private Dictionary<Process, Process> shells = new Dictionary<Process, Process>();

	protected AppTest()
	{
		File.WriteAllText(BlackFile, "");
		File.WriteAllText(PrioFile, "");
	}

	protected void Start()
	{
		app = UI.Get(() => { Form1 f = new Form1(); f.Show(); return f; });
	}

	protected void Stop()
	{
		UI.Run(() =>
		{
			foreach (Form form in Application.OpenForms.Cast<Form>().ToList()) form.Dispose();
			Form1.fBlack.Dispose();
			Form1.fPrio.Dispose();
		});
		app = null;
	}

	public virtual void Dispose()
	{
		if (app != null) Stop();
		// A victim whose shell has ended is gone, and its id may belong to another program now.
		foreach (KeyValuePair<Process, Process> pair in shells)
		{
			if (!pair.Key.HasExited) pair.Value.Kill();
			pair.Key.WaitForExit();
		}
		foreach (string file in copies) File.Delete(file);
	}

	/// <summary>A unique name of at most 15 characters, the kernel's limit.</summary>
	protected static string NewName()
	{
		return "opt" + Guid.NewGuid().ToString("N").Substring(0, 10);
	}

	/// <summary>
	/// Starts a copy of a program under the given name. A shell in between waits for it, so that
	/// it is not this process's child: Mono reports no CPU time for its own children.
	/// </summary>
	protected Process Spawn(string name, string program = "/bin/sleep", string args = "600")
	{
		string path = "/tmp/" + name;
		if (!File.Exists(path))
		{
			File.Copy(program, path);
			copies.Add(path);
		}
		// On the UI thread, so that the list cannot read the process before its exec gives it its name.
		return UI.Get(() =>
		{
			ProcessStartInfo info = new ProcessStartInfo("/bin/sh", "-c \"exec 3<&0; " + path + " " + args + " <&3 & echo $!; wait\"");
			info.UseShellExecute = false;
			info.RedirectStandardInput = true;
			info.RedirectStandardOutput = true;
			Process shell = Process.Start(info);
			int id = int.Parse(shell.StandardOutput.ReadLine());
			for (int i = 0; i < 100 && File.ReadAllText("/proc/" + id + "/comm").Trim() != name; i++) Thread.Sleep(20);
			Process p = Process.GetProcessById(id);
			shells.Add(shell, p);
			return p;
		});
	}

	/// <summary>Waits until the process is gone, reaped by its shell.</summary>
	protected static bool Ended(Process p, int seconds = 10)
	{
		for (int i = 0; i < seconds * 10 && Directory.Exists("/proc/" + p.Id); i++) Thread.Sleep(100);
		return !Directory.Exists("/proc/" + p.Id);
	}

	protected static T Field<T>(object owner, string name)
	{
		return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
	}

	protected static void Raise(object control, string method, EventArgs e)
	{
		MethodInfo m = null;
		for (Type t = control.GetType(); m == null; t = t.BaseType)
			m = t.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
		m.Invoke(control, new object[] { e });
	}

	protected List<lItem> Rows()
	{
		return Field<Panel>(app, "pnlList").Controls.Cast<lItem>().ToList();
	}

	/// <summary>
	/// The row that shows the process now, or null. A row shows the list entry at its index, so a
	/// sort moves a process to another row: ask again at each use, on the UI thread.
	/// </summary>
	protected lItem Row(Process p)
	{
		return Rows().FirstOrDefault(r => r.prcID == p.Id);
	}

	/// <summary>Waits until the process has a row.</summary>
	protected void RowOf(Process p)
	{
		UI.WaitFor(() => Row(p) != null, "row of " + p.Id);
	}

	/// <summary>Gives the process a priority and waits until its row shows it.</summary>
	protected void RowAt(Process p, ProcessPriorityClass priority)
	{
		p.PriorityClass = priority;
		UI.WaitFor(() => Row(p) != null && Row(p).prcPrio == priority, "priority read");
	}

	/// <summary>The menu item whose text ends with the label, searched through submenus.</summary>
	protected static MenuItem Item(Menu menu, string label)
	{
		foreach (MenuItem item in menu.MenuItems)
		{
			if (item.Text.EndsWith(label)) return item;
			MenuItem inner = Item(item, label);
			if (inner != null) return inner;
		}
		return null;
	}

	protected static T Find<T>(Control parent, Func<T, bool> match = null) where T : Control
	{
		return parent.Controls.OfType<T>().First(c => match == null || match(c));
	}

	protected static Button Button(Form form, string text)
	{
		return Find<Button>(form, b => b.Text == text);
	}

	protected static string[] Lines(string file)
	{
		return File.ReadAllLines(file).Where(l => l.Length > 0).ToArray();
	}
}
