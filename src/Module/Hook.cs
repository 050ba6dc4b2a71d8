using System;
using System.Reflection;
using System.Windows.Forms;

namespace GalvaRel.Module
{
    /// <summary>
    /// 요청 처리 중(HookStart ~ HookEnd) 프로그램에 들어온 ESC 키를 잡아 DravezaAgent.PosEndEvent 로 넘긴다.
    /// Win32 키보드 훅 대신 Windows Forms 메시지 필터(IMessageFilter)를 쓴다.
    /// </summary>
    public sealed class Hook : IMessageFilter
    {
        private const int WM_KEYDOWN = 0x0100;

        private static readonly Hook instance = new Hook();
        public static Hook Instance { get { return instance; } }

        private volatile bool hooked = false;
        private bool added = false;
        [ThreadStatic] private static bool escSent;

        private Hook() { }

        public void HookStart()
        {
            hooked = true;
            if (added) return;
            added = true;
            // 메시지 필터는 UI 스레드의 메시지 루프에 건다
            Form main = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
            if (main != null && main.InvokeRequired)
                main.BeginInvoke(new MethodInvoker(() => Application.AddMessageFilter(this)));
            else
                Application.AddMessageFilter(this);
        }

        public void HookEnd()
        {
            hooked = false;
        }

        public bool PreFilterMessage(ref Message m)
        {
            if (!hooked || m.Msg != WM_KEYDOWN || ((Keys)(int)m.WParam.ToInt64() & Keys.KeyCode) != Keys.Escape)
                return false;
            escSent = false;
            DravezaAgent.PosEndEvent();
            // 창에 ESC 를 넘겼으면 원래 키는 버린다 (두 번 취소되지 않도록)
            return escSent;
        }

        /// <summary>
        /// handle 의 창이 자기 ESC 키처럼 취소하게 한다 : CancelButton 이 있으면 누르고,
        /// 없으면 KeyDown, KeyPress(27) 순으로 넘긴다. 0 이면 아무것도 하지 않는다.
        /// </summary>
        public static void SendESC(IntPtr handle)
        {
            if (handle == IntPtr.Zero) return;
            Form form = Control.FromHandle(handle) as Form;
            if (form == null || form.IsDisposed) return;
            escSent = true;
            form.BeginInvoke(new MethodInvoker(() =>
            {
                if (form.IsDisposed) return;
                if (form.CancelButton != null)
                {
                    form.CancelButton.PerformClick();
                    return;
                }
                KeyEventArgs ke = new KeyEventArgs(Keys.Escape);
                Invoke(form, "OnKeyDown", ke);
                if (!ke.Handled && !ke.SuppressKeyPress)
                    Invoke(form, "OnKeyPress", new KeyPressEventArgs((char)27));
            }));
        }

        private static void Invoke(Form form, string method, EventArgs e)
        {
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { e });
        }
    }
}
