/*
 * Holds the icon or cursor data laid out like the Win32 ICONINFO structure: an icon flag, a
 * hotspot and mask and color bitmap handles.
 */
using System;
using System.ComponentModel.Design;
using System.Resources;
using System.Security.Permissions;
using System.Windows.Forms;

namespace ToolboxLibrary
{
	public struct IconInfo
	{
		public bool fIcon;
		public int xHotspot;
		public int yHotspot;
		public IntPtr hbmMask;
		public IntPtr hbmColor;
	}
}
