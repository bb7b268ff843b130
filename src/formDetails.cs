/*
 * Looks up the process and the file's version information once, in the constructor; either lookup
 * may fail and stay null. Each row is read through a lambda inside addDetail. A null object, an
 * exited process or a denied read therefore throws there, and the row shows "N/A" instead.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace op
{
	/// <summary>
	/// The details of one process, read when the window opens. A value that cannot be read shows
	/// "N/A".
	/// </summary>
	public class formDetails : System.Windows.Forms.Form
	{
		private ioUiCore.cControlHeader cControlHeader1;
		private ioUiCore.cPageHeaderBot cPageHeaderBot1;
		private System.Windows.Forms.ListView lvDetails;
		private System.Windows.Forms.ColumnHeader colName;
		private System.Windows.Forms.ColumnHeader colValue;
		private System.Windows.Forms.Button butClose;

		public formDetails(int id, string file)
		{
			InitializeComponent();
			// Stays null when no process has the id, and every row that reads p then shows "N/A".
			Process p = null;
			FileVersionInfo info = null;
			try
			{
				p = Process.GetProcessById(id);
			}
			catch
			{
			}
			try
			{
				info = FileVersionInfo.GetVersionInfo(file);
			}
			catch
			{
			}
			addDetail("Name", () => p.ProcessName);
			addDetail("Id", () => id.ToString());
			addDetail("File", () => file);
			addDetail("Description", () => info.FileDescription);
			addDetail("Company", () => info.CompanyName);
			addDetail("Version", () => info.FileVersion);
			addDetail("Priority", () => p.PriorityClass.ToString());
			// Divides by 1000000, so 52428800 bytes shows as 52.43 MB.
			addDetail("Working Set", () => Math.Round(p.WorkingSet64 / 1000000.0, 2) + " MB");
			addDetail("Peak Working Set", () => Math.Round(p.PeakWorkingSet64 / 1000000.0, 2) + " MB");
			addDetail("Threads", () => p.Threads.Count.ToString());
			addDetail("Start Time", () => p.StartTime.ToString());
			addDetail("CPU Time", () => p.TotalProcessorTime.ToString());
		}

		private void addDetail(string name, Func<string> read)
		{
			string value = null;
			try
			{
				value = read();
			}
			catch
			{
			}
			// An empty string, such as a missing description, is shown as "N/A" as well.
			if (String.IsNullOrEmpty(value))
			{
				value = "N/A";
			}
			// The name goes in the first column and the value in the second as its subitem.
			lvDetails.Items.Add(name).SubItems.Add(value);
		}

		private void InitializeComponent()
		{
			this.cControlHeader1 = new ioUiCore.cControlHeader();
			this.cPageHeaderBot1 = new ioUiCore.cPageHeaderBot();
			this.lvDetails = new System.Windows.Forms.ListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colValue = new System.Windows.Forms.ColumnHeader();
			this.butClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.cControlHeader1.Dock = System.Windows.Forms.DockStyle.Top;
			this.cControlHeader1.Size = new System.Drawing.Size(408, 45);
			this.cControlHeader1.Tag = "Process Details";
			this.cControlHeader1.ioChangeOpacity += new ioUiCore.cControlHeader.ioChEventHandler(this.cControlHeader1_ioChangeOpacity);
			this.cPageHeaderBot1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.cPageHeaderBot1.Size = new System.Drawing.Size(408, 20);
			this.colName.Text = "Property";
			this.colName.Width = 110;
			this.colValue.Text = "Value";
			this.colValue.Width = 285;
			this.lvDetails.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.colName, this.colValue });
			this.lvDetails.FullRowSelect = true;
			this.lvDetails.Location = new System.Drawing.Point(3, 50);
			this.lvDetails.Size = new System.Drawing.Size(401, 228);
			this.lvDetails.View = System.Windows.Forms.View.Details;
			this.butClose.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
			this.butClose.Location = new System.Drawing.Point(324, 284);
			this.butClose.Size = new System.Drawing.Size(72, 26);
			this.butClose.Text = "Close";
			this.butClose.Click += new System.EventHandler(this.butClose_Click);
			this.BackColor = System.Drawing.Color.FromArgb(250, 250, 250);
			this.ClientSize = new System.Drawing.Size(408, 335);
			this.Controls.Add(this.butClose);
			this.Controls.Add(this.lvDetails);
			this.Controls.Add(this.cPageHeaderBot1);
			this.Controls.Add(this.cControlHeader1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "formDetails";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Process Details";
			this.ResumeLayout(false);
		}

		private void cControlHeader1_ioChangeOpacity(ioUiCore.cControlHeader.ioChEventArgs e)
		{
			Opacity = e.opacity;
		}

		private void butClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
