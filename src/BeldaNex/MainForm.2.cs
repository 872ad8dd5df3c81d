using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using ProxyModule;
using Fiddler;
using System.Runtime.CompilerServices;

namespace BeldaNex
{
    public partial class MainForm : Form
    {
        static MainForm()
        {
            // Runs once before any static member is used, so tb is set before its first use.
            InitializeSyncRoot();
        }

        internal static void InitializeSyncRoot()
        {
            tb = new object();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void abu()
        {
            this.vy.Symbol = "\uf00c";
            this.vy.Tooltip = "批量验证";
            this.zl(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void abv()
        {
            this.vy.Symbol = "\uf00c";
            this.vy.Tooltip = "批量验证";
            this.zl(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void abt()
        {
            this.xv.PerformClick();
        }

        /// <summary>
        /// 执行验证代理操作
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void abw(KeyValuePair<string, ProxyModel> i)
        {
            ProxyModel _proxy = i.Value;
            // Only proxies still at the default status are checked; any proxy that already carries
            // a result is skipped.
            if (_proxy.valiStatus == default(ValidataStatus))
            {
                _proxy = i.Value;
                zn(_proxy);
                // CONFIG.ValidateTimeOut is multiplied by 1000 before being passed to TryExecute,
                // e.g. 5 becomes 5000.
                if (!TryExecute(delegate ()
                {
                    _proxy.Validate();
                }, ((int)CONFIG.ValidateTimeOut * 1000)))
                {
                    // When TryExecute returns false, the proxy is marked Reject.
                    _proxy.valiStatus = ValidataStatus.Reject;
                }
                zo(_proxy);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void abx()
        {
            this.vy.Symbol = "\uf00c";
            this.vy.Tooltip = "批量验证";
            this.zl(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void abz()
        {
            this.vk.Enabled = true;
            this.vj.Enabled = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void aby()
        {
            try
            {
                RASInfo.ir();
            }
            catch (Exception exception)
            {
                MessageBoxEx.Show(exception.Message, "错误");
            }
            finally
            {
                // In finally so the dial buttons are re-enabled whether the redial succeeds or
                // throws; Invoke runs abz on the UI thread.
                base.Invoke(new MethodInvoker(this.abz));
            }
        }

        private delegate void delegateRefreshLVProxy(List<ProxyModel> proxies);

        private delegate void delegateSetLoginForm(bool isLogin);
    }
}
