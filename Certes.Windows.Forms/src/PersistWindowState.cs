using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Certes.Windows.Forms
{
	/// <summary>
	/// This component allows a form to easily persist the size, position and state of
	/// the client area (i.e. the form).
	/// </summary>
	public class PersistWindowState : System.ComponentModel.Component
	{
		/// <summary>
		/// Tracks the form and the registry key under HKEY_CURRENT_USER where its placement is
		/// stored.
		/// </summary>
		private Form m_frmForm;
		private string m_strRegPath;

		/// <summary>
		/// Bounds while in normal state, so maximized or minimized sizes never overwrite them.
		/// </summary>
		private int m_intNormalLeft;
		private int m_intNormalTop;
		private int m_intNormalWidth;
		private int m_intNormalHeight;
		private FormWindowState m_fwsState;

		private bool m_bAllowSaveMinimized = false;


		public PersistWindowState(Form Window, string RegPath)
		{
			this.Window = Window;
			this.RegistryPath=RegPath;
		}

		public Form Window
		{
			get
			{
				return m_frmForm;
			}
			// Subscribes to the form's events every time it is set; setting it twice subscribes
			// twice.
			set
			{
				m_frmForm = value;
				m_frmForm.Closing += new System.ComponentModel.CancelEventHandler(this.OnClosing);
				m_frmForm.Resize += new System.EventHandler(this.OnResize);
				m_frmForm.Move += new System.EventHandler(this.OnMove);
				m_frmForm.Load += new System.EventHandler(this.OnLoad);
				m_intNormalWidth = m_frmForm.Width;
				m_intNormalHeight = m_frmForm.Height;
			}
		}	

		public string RegistryPath
		{
			get
			{
				return m_strRegPath;
			}
			set
			{
				this.m_strRegPath= value;
			}
		}	

		public bool AllowSaveMinimized
		{
			set
			{
				m_bAllowSaveMinimized = value;
			}
		}
		
		// Event for handling a resizing of the form
		private void OnResize(object sender, EventArgs e)
		{
			if (m_frmForm.WindowState==FormWindowState.Normal)
			{
				//We will only store resize information when the window is in its normal state
				m_intNormalWidth=m_frmForm.Width;
				m_intNormalHeight=m_frmForm.Height;
			}
		}

		// Event for handling a moving of the form.
		private void OnMove(object sender, EventArgs e)
		{
			if (m_frmForm.WindowState==FormWindowState.Normal)
			{
				//We will only store move information when the window is in its normal state
				m_intNormalLeft=m_frmForm.Left;
				m_intNormalTop=m_frmForm.Top;
			}

			//We will store the state information whenerver the window is moved
			m_fwsState=m_frmForm.WindowState;
		}

		// Event for handling the closing of the form
		private void OnClosing(object sender, CancelEventArgs e)
		{
			RegistryKey key;
			// Creates the key if absent; values are written on every close.
			key=Registry.CurrentUser.CreateSubKey(m_strRegPath);
			key.SetValue("Left",m_intNormalLeft);
			key.SetValue("Top",m_intNormalTop);
			key.SetValue("Width",m_intNormalWidth);
			key.SetValue("Height",m_intNormalHeight);
			// Unless allowed, a minimized state is saved as Normal so the form never reopens
			// minimized.
			if (!m_bAllowSaveMinimized && m_fwsState==FormWindowState.Minimized)
			{
				m_fwsState=FormWindowState.Normal;
			}
			key.SetValue("WindowState",(int) m_fwsState);
			key.Close();
		}

		// Event for handling the Load event of the form.
		// Retrieves information from the registry and applies it to the form.
		// Called after the OnLoad event in the designer.
		private void OnLoad(object sender, EventArgs e)
		{
			RegistryKey key;
			key=Registry.CurrentUser.OpenSubKey(m_strRegPath);
			// If the key exists... initialise
			if(key!=null)
			{
				int iX;
				int iY;
				int iWidth;
				int iHeight;
				FormWindowState fwsTemp;
				// Missing values fall back to the form's current placement.
				iX=(int)key.GetValue("Left",m_frmForm.Left);
				iY=(int)key.GetValue("Top",m_frmForm.Top);
				iWidth=(int)key.GetValue("Width",m_frmForm.Width);
				iHeight=(int)key.GetValue("Height",m_frmForm.Height);
				fwsTemp=(FormWindowState) key.GetValue("WindowState",(int)m_frmForm.WindowState);

				// Manual, so that a start position such as CenterScreen, which Mono applies
				// after Load, does not move the form away from its saved place.
				m_frmForm.StartPosition=FormStartPosition.Manual;
				m_frmForm.Location=new System.Drawing.Point(iX,iY);
				m_frmForm.Size=new System.Drawing.Size(iWidth,iHeight);
				// State is applied after location and size so those become the restore bounds.
				m_frmForm.WindowState=fwsTemp;
				key.Close();
			}

		}
	}
}
