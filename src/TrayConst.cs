using System;
using System.Windows.Forms;

namespace GalvaRel
{
    /// <summary>
    /// 트레이 창 처리. Win32 호출 대신 Windows Forms 로 한다.
    /// </summary>
    public static class TrayConst
    {
        /// <summary>handle 의 창을 맨 앞으로 올리고 활성화. 창이 없으면 false</summary>
        public static bool SetForegroundWindow(IntPtr handle)
        {
            Form form = Control.FromHandle(handle) as Form;
            if (form == null) return false;
            form.Show();
            form.BringToFront();
            form.Activate();
            return true;
        }
    }
}
