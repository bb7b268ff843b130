/*
 * Keeps a live table of running processes, one cPrcItem row per process id, with CPU time, working
 * set, priority, executable path and a window handle. cPrcList fills itself from
 * Process.GetProcesses when constructed. Each update call takes a fresh snapshot, refreshes the
 * rows found in it, adds rows for new ids, removes rows for ids that are gone and then re-sorts.
 * The snapshot array prc is shared with addPrcItem, which reads its entries by index. A row's CPU
 * figure is the change in cumulative processor milliseconds between two updates, and smoothMove
 * eases the smoothed values toward the latest readings.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;

namespace op
{
	/// <summary>
	/// One process's readings: the cur fields hold the latest values, oldCPU holds the cumulative
	/// processor milliseconds at the last reading, and the smt fields hold the eased values that
	/// smoothMove produces.
	/// </summary>
	public class cPrcItem
	{
		private int _id;
		private IntPtr _hwnd;
		private string _name;
		private string _file;
		private double _curCPU;
		private double _oldCPU;
		private double _smtCPU;
		private double _curMEM;
		private double _smtMEM;
		private System.Diagnostics.ProcessPriorityClass _prio;

		public cPrcItem(int id, IntPtr hwnd, string name, string file, double curCPU, double oldCPU, double smtCPU, double curMEM, double smtMEM, ProcessPriorityClass prio)
		{
			this._id = id;
			this._hwnd = hwnd;
			this._name = name;
			this._file = file;
			this._curCPU = curCPU;
			this._oldCPU = oldCPU;
			this._smtCPU = smtCPU;
			this._curMEM = curMEM;
			this._smtMEM = smtMEM;
			this._prio = prio;
		}

		public cPrcItem( int id )
		{
			this._id = id;
		}

		/// <summary>
		/// Rows are equal when their ids match, so IndexOf and Contains can find a row using a
		/// scratch item that carries only an id; obj must be a cPrcItem or the cast throws.
		/// </summary>
		public override bool Equals( object obj )
		{
			cPrcItem comp = (cPrcItem)obj;
			return this.id.Equals( comp.id );
		}

		public int id
		{
			get
			{
				return this._id;
			}
			set
			{
				this._id = value;
			}
		}

		public IntPtr hwnd
		{
			get
			{
				return this._hwnd;
			}
			set
			{
				this._hwnd = value;
			}
		}

		public string name
		{
			get
			{
				return this._name;
			}
			set
			{
				this._name = value;
			}
		}

		public string file
		{
			get
			{
				return this._file;
			}
			set
			{
				this._file = value;
			}
		}

		public double curCPU
		{
			get
			{
				return this._curCPU;
			}
			set
			{
				this._curCPU = value;
			}
		}

		public double oldCPU
		{
			get
			{
				return this._oldCPU;
			}
			set
			{
				this._oldCPU = value;
			}
		}

		public double smtCPU
		{
			get
			{
				return this._smtCPU;
			}
			set
			{
				this._smtCPU = value;
			}
		}

		public double curMEM
		{
			get
			{
				return this._curMEM;
			}
			set
			{
				this._curMEM = value;
			}
		}

		public double smtMEM
		{
			get
			{
				return this._smtMEM;
			}
			set
			{
				this._smtMEM = value;
			}
		}

		public System.Diagnostics.ProcessPriorityClass prio
		{
			get
			{
				return this._prio;
			}
			set
			{
				this._prio = value;
			}
		}
	}

	public class cPrcList : ArrayList
	{
		/// <summary>
		/// Read each time sort builds a comparer, so a change takes effect at the next sort.
		/// </summary>
		public prcListSorting sortOrder;

		[DllImport("user32.dll")]
		private static extern int FindWindow(string _ClassName, string _WindowName);

		/// <summary>
		/// Scratch item reused for id lookups through Equals; its id is overwritten before every
		/// search.
		/// </summary>
		private cPrcItem compItem = new cPrcItem(0);
		private int idx = -1;
		/// <summary>
		/// Largest working set in bytes among the rows read in the last update; it is reset to zero
		/// at the start of each pass.
		/// </summary>
		public double memMax = 0;

		private Process[] prc;
		private double cpuTime;

		public cPrcList()
		{
			this.prc = Process.GetProcesses();

			for (int i = 0; i < prc.Length; i++)
			{
				try
				{
					this.addPrcItem(i);
				}
				catch
				{
					// A process that can't be read, being protected or just ended, gets no row here;
					// the next update pass reads what still runs.
				}
			}

			sort();
            Form1.fBlack.update();
            Form1.fPrio.update();
		}

		/// <summary>
		/// Moves the row's smoothed CPU and memory one tenth of the way toward the current
		/// readings, so repeated calls converge gradually.
		/// </summary>
		public void recalcSmooth(int i, int id)
		{
			((cPrcItem)this[i]).smtCPU = smoothMove(((cPrcItem)this[i]).smtCPU, ((cPrcItem)this[i]).curCPU);
			((cPrcItem)this[i]).smtMEM = smoothMove(((cPrcItem)this[i]).smtMEM, ((cPrcItem)this[i]).curMEM);
		}

		public void update()
		{
			memMax = 0;

			this.prc = Process.GetProcesses();
			ArrayList foundIt = new ArrayList();

			for (int i = 0; i < prc.Length; i++)
			{
				compItem.id = prc[i].Id;
				this.idx = IndexOf( compItem );

				if ( this.idx != -1 )
				{
					foundIt.Add(compItem.id);

					ProcessPriorityClass prio = ProcessPriorityClass.Idle;
					try
					{
						prio = prc[i].PriorityClass;
					}
					catch
					{
					}

					// curCPU becomes the milliseconds used since the previous pass: with oldCPU
					// 1200 and a new total of 1350, curCPU is 150 and oldCPU becomes 1350.
					try
					{
						// Rows with ids below 4 take their CPU total from Form1.getIdle instead of
						// TotalProcessorTime.
						if (prc[i].Id < 4)
						{
							cpuTime = Form1.getIdle();
						}
						else
						{
							cpuTime = prc[i].TotalProcessorTime.TotalMilliseconds;
						}

						((cPrcItem)this[this.idx]).curCPU = cpuTime - ((cPrcItem)this[this.idx]).oldCPU;
						((cPrcItem)this[this.idx]).oldCPU = cpuTime;
						((cPrcItem)this[this.idx]).curMEM = prc[i].WorkingSet64;
						((cPrcItem)this[this.idx]).prio = prio;
					}
					catch
					{
						// A process that can't be read, being protected or just ended, keeps its
						// last figures; the rest of the pass goes on.
					}
				}

				try
				{
					if (((cPrcItem)this[this.idx]).curMEM > memMax)
					{
						memMax = ((cPrcItem)this[this.idx]).curMEM;
					}
				}
				catch
				{
				}
			}

			// Fewer matches than processes means some ids have no row yet.
			if (foundIt.Count < prc.Length)
			{
				Console.WriteLine("cComStruct: check for new item..");

				for (int i = 0; i < prc.Length; i++)
				{
					compItem.id = prc[i].Id;

					if (!Contains(compItem))
					{
						try
						{
							Form1.log.addLog(prc[i].ProcessName + " started");

							Console.WriteLine("cComStruct: add new item");

							addPrcItem(i);

							Form1.fBlack.update();
							Form1.fPrio.update();
						}
						catch
						{
							// A process that can't be read, such as one the blacklist has just
							// killed, gets no row; the rest of the pass goes on.
						}
					}
				}

				sort();
			}

			// More rows than processes means some rows belong to ended processes; the live ids are
			// gathered first so each row can be checked against the snapshot.
			if (this.Count > prc.Length)
			{
				Console.WriteLine("cComStruct: check for removing item..");

				ArrayList tmpArrayList = new ArrayList();
				for (int i = 0; i < prc.Length; i++)
				{
					tmpArrayList.Add(prc[i].Id);
				}

				for (int i = 0; i < this.Count; i++)
				{
					if (!tmpArrayList.Contains(((cPrcItem)this[i]).id))
					{
						compItem.id = ((cPrcItem)this[i]).id;
						this.idx = IndexOf( compItem );

						// The ended process's last cumulative CPU milliseconds are added to
						// Form1.idleTimeAdd before its row is removed.
						Form1.idleTimeAdd += ((cPrcItem)this[i]).oldCPU;

                        Form1.log.addLog(((cPrcItem)this[i]).name + " closed");

						Console.WriteLine("cComStruct: remove item at: " + this.idx);

						this.RemoveAt(this.idx);
						// The next row has moved up into this index.
						i--;
					}
				}

				this.sort();
			}

		}

		/// <summary>
		/// Builds a row from prc[i], so prc must hold the current snapshot. Priority falls back to
		/// Idle and the path to the text Access denied when they can't be read; curCPU and oldCPU
		/// both start at the cumulative total, so the first update yields a true delta.
		/// </summary>
		private void addPrcItem( int i )
		{
			ProcessPriorityClass prio = ProcessPriorityClass.Idle;
			try
			{
				prio = prc[i].PriorityClass;
			}
			catch
			{
			}

			string file = "Access denied";
			try
			{
				file = prc[i].MainModule.FileName;
			}
			catch
			{
			}

			// FindWindow is called with the process name as the window class name; it returns zero
			// when no such window exists.
			IntPtr hwnd = new IntPtr(FindWindow(prc[i].ProcessName, null));

			string coreSuffix = "";
			if (prc[i].Id < 4)
			{
				cpuTime = Form1.getIdle();
				coreSuffix = " x" + Form1.coreCount;
			}
			else
			{
				cpuTime = prc[i].TotalProcessorTime.TotalMilliseconds;
			}

			this.Add(new cPrcItem(prc[i].Id, hwnd, prc[i].ProcessName + coreSuffix, file, cpuTime, cpuTime, 0, prc[i].WorkingSet64, prc[i].WorkingSet64, prio));
		}

		/// <summary>
		/// Returns the smoothed CPU of the row with id 0; without such a row IndexOf gives -1 and
		/// the indexer throws.
		/// </summary>
		public double getIdle()
		{
			compItem.id = 0;
			this.idx = IndexOf( compItem );
			return ((cPrcItem)this[this.idx]).smtCPU;
		}

		public void sort()
		{
			this.Sort(new cCompare(this.sortOrder));
		}

		public class cCompare : IComparer
		{
			private prcListSorting so;

			public cCompare(prcListSorting s)
			{
				so = s;
			}

			/// <summary>
			/// CPU and memory sort descending because x and y are swapped; name, id, priority and
			/// file sort ascending, with strings compared without regard to case; any other order
			/// falls back to id descending.
			/// </summary>
			int IComparer.Compare( Object x, Object y )
			{
				if (so == prcListSorting.cpu)
				{
					return( (new CaseInsensitiveComparer()).Compare( ((cPrcItem)y).curCPU, ((cPrcItem)x).curCPU ) );
				}
				else if (so == prcListSorting.name)
				{
					return( (new CaseInsensitiveComparer()).Compare( ((cPrcItem)x).name, ((cPrcItem)y).name ) );
				}
				else if (so == prcListSorting.id)
				{
					return( (new CaseInsensitiveComparer()).Compare( ((cPrcItem)x).id, ((cPrcItem)y).id ) );
				}
				else if (so == prcListSorting.mem)
				{
					return( (new CaseInsensitiveComparer()).Compare( ((cPrcItem)y).curMEM, ((cPrcItem)x).curMEM ) );
				}
				else if (so == prcListSorting.prio)
				{
					// By level, RealTime first: the enum's own values are not in level order.
					return( (new CaseInsensitiveComparer()).Compare( Form1.fPrio.prioToInt(((cPrcItem)x).prio), Form1.fPrio.prioToInt(((cPrcItem)y).prio) ) );
				}
				else if (so == prcListSorting.file)
				{
					return( (new CaseInsensitiveComparer()).Compare( ((cPrcItem)x).file, ((cPrcItem)y).file ) );
				}

				return( (new CaseInsensitiveComparer()).Compare( ((cPrcItem)y).id, ((cPrcItem)x).id ) );
			}
		}

		/// <summary>
		/// Steps a tenth of the gap toward setVal: from 50 toward 100 gives 55, and from 100 toward
		/// 50 gives 95; equal values return setVal.
		/// </summary>
		public double smoothMove( double curVal, double setVal )
		{
			if (curVal > setVal)
			{
				return curVal + ((setVal - curVal) / 10);
			}

			if (curVal < setVal)
			{
				return curVal - ((curVal - setVal) / 10);
			}

			return setVal;
		}
	}
}
