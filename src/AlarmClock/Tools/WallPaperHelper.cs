/*
 * Places an application window behind the desktop icons by reparenting it into a WorkerW window,
 * and later returns it to the desktop window. Instances are cached per screen index in a static
 * list, and each keeps the handles found during its last search. SendToBackground calls
 * GetWorkerW, which messages Progman and enumerates top-level windows. RestoreToWindow reparents
 * the window to the desktop window, then reapplies the current wallpaper path so the desktop
 * repaints.
 */
using AlarmClock.Tools.Interop;
using System;
using System.Collections.Generic;
using System.Linq;
using static AlarmClock.Tools.Interop.Win32APIValues;

namespace AlarmClock.Tools
{
    /// <summary>
    /// 壁纸管理
    /// </summary>
    public class WallPaperHelper
    {
        readonly static uint MAX_PATH = 260;
        readonly static uint SPI_GETDESKWALLPAPER = 0x0073;
        readonly static uint SPI_SETDESKWALLPAPER = 0x0014;
        readonly static uint SPIF_UPDATEINIFILE = 0x01;
        readonly static uint SPIF_SENDWININICHANGE = 0x02;

        public const uint SPI_SETCLIENTAREAANIMATION = 0x1043;

        /// <summary>
        /// Lookup cache for GetInstanceScreen; entries are added but never removed.
        /// </summary>
        static List<WallPaperHelper> wallPaperHelpers = new List<WallPaperHelper>();

        /// <summary>
        /// 清除桌面上已设置的壁纸
        /// </summary>
        public static void clearDesktop()
        {
            // Reads the wallpaper path from the registry and sets that same path again, which
            // redraws the desktop without changing the picture.
            string oldWallpaperPath = GetDesktopWallpaper();
            SetDesktopWallpaper(oldWallpaperPath);
        }

        static string GetDesktopWallpaper()
        {
            Microsoft.Win32.RegistryKey rkl = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Control Panel\\Desktop", false);
            string oldWallpaperPath = rkl.GetValue("WallPaper").ToString();
            rkl.Close();
            return oldWallpaperPath;
        }

        static void SetDesktopWallpaper(string filename)
        {
            // The flags write the setting to the user profile and broadcast the change to other
            // windows.
            Win32API.SystemParametersInfo(SPI_SETDESKWALLPAPER, 0, filename, SPIF_UPDATEINIFILE | SPIF_SENDWININICHANGE);
        }

        int screenIndex;
        /// <summary>
        /// 是否显示为桌面
        /// </summary>
        private bool IsShowAsWallPaper;

        /// <summary>
        /// 当前屏幕
        /// </summary>
        System.Windows.Forms.Screen currentScreen;

        IntPtr progman;
        IntPtr desktopWorkerw;
        IntPtr orginalParent;
        IntPtr workerw;
        IntPtr currentHandler;

        /// <summary>
        /// 获取指定屏幕
        /// </summary>
        /// <param name="screenIndex"></param>
        /// <returns></returns>
        public static WallPaperHelper GetInstanceScreen(int screenIndex)
        {
            // Repeated calls with one index return the same helper, so its stored handles and flag
            // persist between calls.
            WallPaperHelper helper = wallPaperHelpers.FirstOrDefault(v => v.screenIndex == screenIndex);
            if (helper == null)
            {
                helper = new WallPaperHelper(screenIndex);
                wallPaperHelpers.Add(helper);
            }
            return helper;
        }



        WallPaperHelper(int screenIndex)
        {
            this.screenIndex = screenIndex;
            // An index outside AllScreens throws here, before the helper is cached.
            this.currentScreen = System.Windows.Forms.Screen.AllScreens[screenIndex];
        }

        /// <summary>
        /// 把指定窗口设置为壁纸候补的窗体类型
        /// </summary>
        /// <param name="handler">壁纸候补的窗口</param>
        /// <returns>是否成功进行了壁纸处理，如果壁纸候补的窗口已经被父窗口管理起来，则返回false；</returns>
        public bool ResotoreToWindowX(IntPtr handler)
        {
            IntPtr desktopHandler = Win32API.GetDesktopWindow();
            // SetParent returns the window's previous parent, so this is true only when the window
            // was already a child of the desktop window.
            if (Win32API.SetParent(handler, desktopHandler).Equals(desktopHandler))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 恢复指定窗口还原为原始窗口类型。
        /// </summary>
        /// <param name="handler"></param>
        /// <returns>是否已经进行原始窗体类型处理，如果本来就是原始窗体类型，返回true</returns>
        public bool RestoreToWindow(IntPtr handler)
        {
            // After SendToBackground the previous parent is the WorkerW, so the first pass
            // reparents and reports false. The loop exits on a later pass, or when SetParent fails.
            while (ResotoreToWindowX(handler) == false)
            {
                // 不停循环调用，直到成功。
                if (System.Runtime.InteropServices.Marshal.GetLastPInvokeError() != 0)
                {
                    // Returns with orginalParent and IsShowAsWallPaper left unchanged.
                    return false;
                }
            }
            // State is reset only after the reparenting loop has ended without an error.
            clearDesktop();//刷新桌面来获取新的壁纸资源
            orginalParent = IntPtr.Zero;
            this.IsShowAsWallPaper = false;
            return true;
        }

        /// <summary>
        /// 强制某个窗口成为壁纸
        /// </summary>
        /// <param name="handler"></param>
        /// <returns></returns>
        public bool SendToBackground(IntPtr handler)
        {
            // 1、获取workerw，让workerw处于激活状态
            workerw = GetWorkerW();
            if (workerw == IntPtr.Zero)// 如果workerw不存在，更新桌面之后再查找一遍
            {
                // Makes the same broadcast call with SPI_SETCLIENTAREAANIMATION, then searches
                // once more.
                Win32API.SystemParametersInfo(SPI_SETCLIENTAREAANIMATION, 0, true, SPIF_UPDATEINIFILE | SPIF_SENDWININICHANGE);
                workerw = GetWorkerW();
            }
            if (workerw == IntPtr.Zero)// 如果workerw还是不存在，放弃
            {
                return false;
            }
            // 2、将壁纸候补窗口嵌入到workerw中。注意：不能获取desktoplistview.
            orginalParent = Win32API.GetParent(handler);
            // The result of SetParent is not checked, so the flag is set even if reparenting
            // fails.
            Win32API.SetParent(handler, workerw);
            IsShowAsWallPaper = true;
            return true;
        }

        /// <summary>
        /// 获取基础类型桌面窗口
        /// </summary>
        /// <returns></returns>
        IntPtr GetWorkerW()
        {
            // 1、找到Progman窗口
            workerw = IntPtr.Zero;
            progman = Win32API.FindWindow("Progman", null);
            // 2、发送桌面激活状态命令
            IntPtr ret;
            // The reply is discarded; the call waits up to 1000 ms.
            Win32API.SendMessageTimeout(progman, 0x052C, IntPtr.Zero, IntPtr.Zero, SendMessageTimeoutFlags.SMTO_NORMAL, 1000, out ret);
            // Returning false from the callback stops the enumeration at the first top-level
            // window that holds a SHELLDLL_DefView child.
            Win32API.EnumWindows(new EnumWindowsProc((IntPtr tophandle, IntPtr topparamhandle) =>
            {
                // 3、查找包含SHELLDLL_DefView的窗口，再取其后的WorkerW
                if (Win32API.FindWindowEx(tophandle, IntPtr.Zero, "SHELLDLL_DefView", "") != IntPtr.Zero)
                {
                    // With a null parent and tophandle as the child-after argument, this gets the
                    // next top-level WorkerW window after the icon host. desktopWorkerw keeps the
                    // icon host itself.
                    workerw = Win32API.FindWindowEx(IntPtr.Zero, tophandle, "WorkerW", "");
                    desktopWorkerw = tophandle;
                    return false;
                }
                return true;
            }), IntPtr.Zero);
            return workerw;
        }
    }
}
