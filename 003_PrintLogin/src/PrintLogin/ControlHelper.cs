/*
 * Runs a delegate on the control's owning thread. From another thread, Invoke marshals the call
 * and waits for it; otherwise the delegate runs directly.
 */
using System.Windows.Forms;

namespace UIThread20DesktopHelper
{
    /// <summary>
    /// 在控制項的 UI 執行緒上執行程式碼。
    /// </summary>
    public static class ControlHelper
    {
        public static void UIThread(Control control, MethodInvoker code)
        {
            if (control.InvokeRequired)
                control.Invoke(code);
            else
                code();
        }
    }
}
