/*
 * Pairs a filter display name with its file extensions, and wraps a raw native window handle so it
 * can be passed where Windows Forms expects an IWin32Window.
 */
using System;
using System.Windows.Forms;

namespace SFB
{
	public struct ExtensionFilter
	{
		public string Name;
		public string[] Extensions;

		public ExtensionFilter(string filterName, params string[] filterExtensions)
		{			
			this.Name = filterName;
			this.Extensions = filterExtensions;
		}
	}

	public class WindowWrapper: IWin32Window
	{
        private IntPtr _hwnd;

        public WindowWrapper(IntPtr handle)
        {
            _hwnd = handle;
        }

        public IntPtr Handle
        {
            get { 
                return _hwnd; 
            }
        }
    }
}
