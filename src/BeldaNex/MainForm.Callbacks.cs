/*
 * Runs the MainForm work for proxy validation, redialing and the proxy-service login, and defines
 * the reply types that login parses. Login reads the two text boxes and starts a new thread that
 * posts the credentials through PostService. PostService encrypts the body, sends it, and decrypts
 * and maps a 200 reply onto IPReturn. A successful login sets isLogin, stores the account in
 * ProxyConfig, and queues SetLoginForm on the UI thread with BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using ProxyModule;
using Fiddler;
using SpiderLibrary;
using System.Runtime.CompilerServices;

namespace BeldaNex
{
    public partial class MainForm : Form
    {
        static MainForm()
        {
            // Runs once before any static member is used, so SyncRoot is set before its first use.
            InitializeSyncRoot();
        }

        internal static void InitializeSyncRoot()
        {
            SyncRoot = new object();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetValidateButton()
        {
            this.buttonItem1.Symbol = "\uf00c";
            this.buttonItem1.Tooltip = "批量验证";
            this.ModeProxyValidationButton(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void abv()
        {
            this.buttonItem1.Symbol = "\uf00c";
            this.buttonItem1.Tooltip = "批量验证";
            this.ModeProxyValidationButton(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ClickRefreshList()
        {
            this.buttonX9.PerformClick();
        }

        /// <summary>
        /// 执行验证代理操作
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void proxyIteration(KeyValuePair<string, ProxyModel> item)
        {
            ProxyModel _proxy = item.Value;
            // Only a proxy still in the default status, the enum's zero value, is validated; any
            // other status is skipped, so a second pass over the same list validates nothing
            // again.
            if (_proxy.valiStatus == default(ValidataStatus))
            {
                _proxy.valiStatus = ValidataStatus.Validating;
                // Shows the Validating state before the possibly slow Validate call.
                FreshProxyStatus(_proxy);
                // The timeout is passed in milliseconds, so a ValidateTimeOut of 10 becomes 10000;
                // when TryExecute returns false the proxy is marked Reject, otherwise the status
                // left by Validate stands.
                if (!TryExecute(delegate ()
                {
                    _proxy.Validate();
                }, CONFIG.ValidateTimeOut * 1000))
                {
                    _proxy.valiStatus = ValidataStatus.Reject;
                }
                // Shows the final status, whether it came from Validate or from the Reject above.
                FreshProxyStatus(_proxy);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void abx()
        {
            this.buttonItem1.Symbol = "\uf00c";
            this.buttonItem1.Tooltip = "批量验证";
            this.ModeProxyValidationButton(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EnableDialButtons()
        {
            this.buttonX6.Enabled = true;
            this.buttonX5.Enabled = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DoWork_Redial()
        {
            try
            {
                RASInfo.Redial();
            }
            catch (Exception exception)
            {
                // Only the message is shown and the exception is not rethrown; the finally block
                // then runs.
                MessageBoxEx.Show(exception.Message, "错误");
            }
            finally
            {
                // In finally so the dial buttons are re-enabled whether the redial succeeds or
                // throws; Invoke runs EnableDialButtons on the UI thread.
                base.Invoke(new MethodInvoker(this.EnableDialButtons));
            }
        }

        private delegate void delegateRefreshLVProxy(List<ProxyModel> proxies);

        private delegate void delegateSetLoginForm(bool isLogin);

        /// <summary>
        /// 是否已登录代理服务器
        /// </summary>
        private bool isLogin;

        /// <summary>
        /// 获取代理列表时提交的数据
        /// </summary>
        private string postData;

        /// <summary>
        /// 登录代理服务器
        /// </summary>
        private void Login(object sender, EventArgs e)
        {
            string user = this.textBoxX6.Text.Trim();
            string pwd = this.textBoxX5.Text;
            // The user name is trimmed but the password is not, so a password made only of spaces
            // passes this check.
            if (user == "" || pwd == "")
            {
                this.ShowMessage("请输入用户名和密码", true);
                return;
            }
            // The request runs on a new thread so the form stays responsive; results reach the
            // controls through ShowMessage and BeginInvoke.
            new System.Threading.Thread(delegate ()
            {
                try
                {
                    int statusCode;
                    IPReturn ipreturn = this.PostService("http://api.proxyservice.example/user/login", string.Format("userName={0}&userPwd={1}", user, Lv.Crypt.MD5(pwd, 16)), out statusCode);
                    // PostService returns null for any non-200 HTTP code, so this check must come
                    // before ipreturn is read.
                    if (statusCode != 200)
                    {
                        this.ShowMessage("登录失败，错误码：" + statusCode, true);
                        return;
                    }
                    // An HTTP 200 reply can still report failure in its own Status field, and its
                    // Error text is shown instead.
                    if (ipreturn.Status != 200)
                    {
                        this.ShowMessage(ipreturn.Error, true);
                        return;
                    }
                    this.isLogin = true;
                    ProxyConfig.UserName = user;
                    ProxyConfig.UserPwd = pwd;
                    this.BeginInvoke(new delegateSetLoginForm(this.SetLoginForm), new object[] { true });
                }
                catch (Exception exception)
                {
                    this.ShowMessage("登录失败：" + exception.Message, true);
                }
            }).Start();
        }

        /// <summary>
        /// 向代理服务器提交加密数据，返回 200 时解析其应答
        /// </summary>
        private IPReturn PostService(string url, string data, out int statusCode)
        {
            Lv.Http.HttpProc http = new Lv.Http.HttpProc();

            //PHP加密
            http.Address = url;
            http.Encoding = System.Text.Encoding.UTF8;
            http.TimeOut = 20;
            http.BinaryData = Lv.Crypt.Php_Encrypt_ToBytes(data, "YOUR_ENCRYPTION_KEY");
            http.ContentType = "application/x-www-form-urlencoded";
            http.Proc();
            statusCode = http.StatusCode;
            if (statusCode != 200)
            {
                return null;
            }
            string json = System.Text.RegularExpressions.Regex.Unescape(Lv.Crypt.Php_Decrypt(http.RawHtml, "YOUR_ENCRYPTION_KEY"));
            return LitJson.JsonMapper.ToObject<IPReturn>(json);
        }

        /// <summary>
        /// 登录后保存账号并锁定登录输入框
        /// </summary>
        private void SetLoginForm(bool isLogin)
        {
            ProxyConfig.RemeberPwd = this.checkBoxX2.Checked;
            ProxyConfig.AutoLogin = this.checkBoxX1.Checked;
            this.SaveConfig();
            // Disables the login inputs and buttonX10 when isLogin is true and enables them when
            // false; the success message below is shown in both cases.
            this.textBoxX6.Enabled = this.textBoxX5.Enabled = this.checkBoxX2.Enabled = this.checkBoxX1.Enabled = this.buttonX10.Enabled = !isLogin;
            this.ShowMessage("登录成功", false);
        }

        /// <summary>
        /// 请求数达到后刷新代理列表
        /// </summary>
        private void RefreshProxyPort()
        {
            // Resets the counter first so counting toward the next refresh starts from zero.
            this.refreshPortCount = 0;
            this.ClickRefreshList();
        }

        /// <summary>
        /// 在代理服务器页显示消息
        /// </summary>
        private sealed class MessageState
        {
            public MainForm form;
            public bool isError;
            public string message;

            public void Show()
            {
                this.form.labelX27.ForeColor = this.isError ? System.Drawing.Color.Red : System.Drawing.Color.Black;
                // An error with an empty message shows "请先登录"; any other message, even an empty
                // one, is shown as given.
                this.form.labelX27.Text = (this.isError && this.message == "") ? "请先登录" : this.message;
            }
        }
    }

    public delegate void ExecuteMethod();

    /// <summary>
    /// Login treats Status 200 as success and otherwise shows Error.
    /// </summary>
    public class IPReturn
    {
        public int Status;
        public string Error;
        public List<IPInfo> IPlist;
    }

    public class IPInfo
    {
        public string Proxy_IP;
        public string Proxy_Port;
        public string Proxy_Type;
        public string Proxy_User;
        public string Proxy_Pwd;
    }
}
