/*
 * Wraps a native library through P/Invoke to store and read Today-screen HTML and a height under a
 * named item. Open must run first: it fills the handle and base pointer that every other call
 * passes back, and reads the HTML size limit that GetData and SetData rely on. GetData and SetData
 * both record a tick value, which IsDataChanged hands back to the native side to test for newer
 * data.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TodayScreenData
{
	public class TodayScreenDataMgr
	{
        /// <summary>
        /// SetLastError lets Open read the native failure code through Marshal.GetLastWin32Error
        /// after a return of 0.
        /// </summary>
        [DllImport("TodayScreenDataMgr.dll", SetLastError=true)]
        static extern private int TodayScreenDataMgr_Open(string mapName, ref IntPtr phMap, ref IntPtr ppMapBase);

        [DllImport("TodayScreenDataMgr.dll")]
        static extern private void TodayScreenDataMgr_Close(IntPtr hMap, IntPtr pMapBase);

        [DllImport("TodayScreenDataMgr.dll")]
        static extern private void TodayScreenDataMgr_Init(IntPtr pMapBase);
        
        [DllImport("TodayScreenDataMgr.dll")]
        static extern private void TodayScreenDataMgr_getTodayData(IntPtr pMapBase, StringBuilder Html, ref int pdwHeight, ref int pdwTicks);

        [DllImport("TodayScreenDataMgr.dll")]
        static extern private int TodayScreenDataMgr_setTodayData(IntPtr pMapBase, string Html, int dwHeight);
        
        [DllImport("TodayScreenDataMgr.dll")]
        static extern private int TodayScreenDataMgr_TodayDataChanged(IntPtr pMapBase, int dwTicks);
        
        [DllImport("TodayScreenDataMgr.dll")]
        static extern private void TodayScreenDataMgr_getMaxHtmlCharacters(ref int maxCharacters);
        
        /// <summary>
        /// Zero until Open succeeds and only passed back to the native close call.
        /// </summary>
        IntPtr hMap = IntPtr.Zero;
        IntPtr mapBase = IntPtr.Zero;
        /// <summary>
        /// Character limit reported by the native side; it stays 0 before Open, so SetData then
        /// rejects any non-empty string.
        /// </summary>
        int maxHtml = 0;
        /// <summary>
        /// Tick value from the last GetData or SetData, used by IsDataChanged as its comparison
        /// point.
        /// </summary>
        int changeTicks = 0;
        
        public TodayScreenDataMgr()
		{
		}
		
		public void Open(String todayItemName)
		{
		    if (todayItemName == null)
		    {
		        throw new NullTodayItemNameException();
		    }
		    
			int returned = TodayScreenDataMgr_Open(todayItemName, ref hMap, ref mapBase);
			if (returned == 0)
			{
		        throw new TodayScreenDataMgrException("Error opening TodayScreenDataMgr, Win32 Error Code = " + Marshal.GetLastWin32Error().ToString());
			}
			
			TodayScreenDataMgr_getMaxHtmlCharacters(ref maxHtml);
		}
		
		public void Close()
		{
			TodayScreenDataMgr_Close(hMap, mapBase);
		}
		
		public void Init()
		{
			TodayScreenDataMgr_Init(mapBase);
		}
		
		public void GetData(ref String Html, ref int Height)
		{
		    // A capacity of maxHtml gives the native call room up to the reported limit; before
		    // Open the capacity is 0.
		    StringBuilder htmlBuffer = new StringBuilder(maxHtml);
		    
			TodayScreenDataMgr_getTodayData(mapBase, htmlBuffer, ref Height, ref changeTicks);
			Html = htmlBuffer.ToString();
		}
		
		public void SetData(String Html, int Height)
		{
		    // With maxHtml 1024, a 1025-character string throws here without reaching native code,
		    // while exactly 1024 characters pass.
		    if (Html.Length > maxHtml)
		    {
		        throw new OutOfMemoryException(String.Format("HTML buffer overflow\nAttempted {0} characters\nUnmanaged buffer is limited to {1} characters\n", Html.Length, MaxHtmlCharacters));
		    }
		    
			// The returned tick value becomes the new comparison point for IsDataChanged.
			changeTicks = TodayScreenDataMgr_setTodayData(mapBase, Html, Height);
		}
		
		public bool IsDataChanged
		{
		    get { return (TodayScreenDataMgr_TodayDataChanged(mapBase, changeTicks) != 0); }
		}
		
		public int MaxHtmlCharacters
		{
		    get { return maxHtml; }
		}
	}
	
	public class TodayScreenDataMgrException : Exception
	{
		public TodayScreenDataMgrException(String message)
		    : base(message)
		{
		}
	}
	
	public class NullTodayItemNameException : TodayScreenDataMgrException
	{
		public NullTodayItemNameException()
		    : base("Attempt to open TodayScreenDataMgr with null Today Item Name")
		{
		}
	}
}
