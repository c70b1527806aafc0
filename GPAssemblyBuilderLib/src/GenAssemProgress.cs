/*
 * A small fixed tool window that shows how far assembly generation has got, with a progress bar, a
 * status line and a Cancel button wired to DialogResult.Cancel. A caller sets the tool count, then
 * calls Next once per tool and Done at the end; SetToolCount and SetStatus may be called from any
 * thread.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GPAssemblyBuilderLib
{
	/// <summary>
	/// Summary description for GenAssemProgress.
	/// </summary>
	public class GenAssemProgress : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ProgressBar progBar;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label lblStatus;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private int m_numTools;
		/// <summary>
		/// Counts Next calls; it is shown 1-based because Next increments before displaying.
		/// </summary>
		private int m_curTool;

		public GenAssemProgress()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			m_numTools = 0;
			m_curTool = 0;

			progBar.Minimum = 0;
			lblStatus.Text = "Building tool list...";

			// Update repaints at once so the text appears even while the UI thread is busy with
			// work.
			this.Update();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.progBar = new System.Windows.Forms.ProgressBar();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblStatus = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// progBar
			// 
			this.progBar.Location = new System.Drawing.Point(16, 16);
			this.progBar.Name = "progBar";
			this.progBar.Size = new System.Drawing.Size(272, 16);
			this.progBar.TabIndex = 0;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(296, 16);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 24);
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "Cancel";
			// 
			// lblStatus
			// 
			this.lblStatus.Location = new System.Drawing.Point(16, 40);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(272, 16);
			this.lblStatus.TabIndex = 2;
			this.lblStatus.Text = "Processing Tool 1 of 25";
			// 
			// GenAssemProgress
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(5F, 13F);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(376, 56);
			this.ControlBox = false;
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.progBar);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "GenAssemProgress";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Generating the assembly...";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.GenAssemProgress_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void GenAssemProgress_Load(object sender, System.EventArgs e)
		{
		
			CenterToParent();
		
		}

		public void SetToolCount(int toolCount)
		{
			// Off the UI thread the call is queued with BeginInvoke and returns before the value
			// is applied.
			if (this.InvokeRequired)
			{
				SetToolCountDelegate stcd = new SetToolCountDelegate(SetToolCount);
				this.BeginInvoke(stcd, new object[] {toolCount});
				return;
			}

			NumTools = toolCount;
			this.Update();
		}

		public void SetStatus(string status)
		{
			if (this.InvokeRequired)
			{
				SetStatusDelegate ssd = new SetStatusDelegate(SetStatus);
				this.BeginInvoke(ssd, new object[] {status});
				return;
			}

			Status = status;
			this.Update();
		}

		public int NumTools
		{
			set 
			{
				m_numTools = value;
				progBar.Maximum = m_numTools;
			}
		}

		/// <summary>
		/// Must run on the UI thread and at most NumTools times, since ProgressBar rejects a Value
		/// above Maximum; at the last tool Cancel is disabled. With 3 tools, the third call shows
		/// "Processing Tool 3 of 3".
		/// </summary>
		public void Next()
		{
			lblStatus.Text = "Processing Tool " + Convert.ToString(++m_curTool) + " of " + Convert.ToString(m_numTools);
			progBar.Value = m_curTool;

			if (m_curTool == m_numTools)
				btnCancel.Enabled = false;

			this.Update();
		}

		public string Status
		{
			set
			{
				lblStatus.Text = value;
			}
		}

		public void Done()
		{
			Close();
			DialogResult = DialogResult.OK;
		}

		private delegate void SetStatusDelegate(string status);
		private delegate void SetToolCountDelegate(int count);
	}
}
