namespace BeldaNex
{
    public partial class MainForm : System.Windows.Forms.Form
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnProxyPoolSwitchChanged(object sender, System.EventArgs e)
        {
            if (!this.tn)
            {
                this.ye.Value = false;
                this.ShowMessage(string.Empty, true);
            }
            else
            {
                //开启代理池同时，获取一次代理资源
                if (this.ye.Value)
                {

                    this.SaveConfig();
                    this.RefreshProxyList(null, null);
                    //判断是否启用定时
                    if (ProxyConfig.IsRefreshByTime)
                    {
                        this.ts = new System.Windows.Forms.Timer();
                        this.ts.Interval = ProxyConfig.RefreshInterval * 60 * 1000;
                        this.ts.Tick += this.RefreshProxyList;
                        this.ts.Enabled = true;
                    }
                    this.SetRefreshOptionsEnabled(false);
                }
                else
                {
                    this.ShowMessage(string.Empty, false);
                    if (this.ts != null)
                    {
                        this.ts.Dispose();
                        this.ts = null;
                    }
                    this.SetRefreshOptionsEnabled(true);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetRefreshOptionsEnabled(bool enabled)
        {
            this.xz.Enabled = enabled;
            this.xw.Enabled = enabled;
            this.numChgProxyCount.Enabled = enabled;
            this.ya.Enabled = enabled;
            this.xs.Enabled = enabled;
            this.xk.Enabled = enabled;
            this.xn.Enabled = enabled;
        }

        //刷新服务器代理IP
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RefreshProxyList(object sender, System.EventArgs e)
        {
            if (!this.tn)
            {
                this.ShowMessage(string.Empty, true);
            }
            else
            {
                if (this.ts != null && this.ts.Enabled)
                {
                    this.ts.Enabled = false;
                }
                //每次刷新都会覆盖配置到服务端
                this.SaveConfig();
                this.xv.Text = "刷新列表...";
                this.xv.Enabled = false;

                //构造提交数据
                this.tt = string.Format("batchCount={0}", this.xs.Value);
                //获得筛选代理的匿名等级
                if (this.xn.SelectedIndex > 0)
                {
                    this.tt += string.Format("&secretLevel={0}", this.xn.SelectedIndex - 1);
                }

                //开启线程
                System.Threading.ThreadStart threadStart = new System.Threading.ThreadStart(this.FetchProxyListThread);
                System.Threading.Thread thread = new System.Threading.Thread(threadStart);
                thread.Start();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void FetchProxyListThread()
        {
            string error = string.Empty;
            
            //获取代理列表
            System.Collections.Generic.List<ProxyModule.ProxyModel> list = this.GetProxyList(out error);
            if (!string.IsNullOrEmpty(error))
            {
                this.ShowMessage(error, true);
            }
            
            //清除所有已获取的服务端代理
            Fiddler.CONFIG.RemoveProxys(ProxyModule.ProxyFrom.dorvavik);
            this.VerifyProxies(list);
            
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void VerifyProxies(System.Collections.Generic.List<ProxyModule.ProxyModel> proxies)
        {
            MainForm.delegateRefreshLVProxy callback;
            if (proxies != null && proxies.Count > 0)
            {
                foreach (ProxyModule.ProxyModel proxy in proxies)
                {
                    this.tk.AddTask(new System.Threading.ParameterizedThreadStart(this.zn), proxy, null);
                }
                this.tk.AllTaskFinished += new System.EventHandler<System.EventArgs>(this.zj);
                this.th = true;
                this.zl(false);
                this.vy.Symbol = "\uF05E";
                this.vy.Tooltip = "取消验证";
                this.tk.StartAll();
            }
            callback = new MainForm.delegateRefreshLVProxy(this.OnProxyListRefreshed);
            base.BeginInvoke(callback, new object[]
            {
                proxies
            });
        }

        /// <summary>
        /// 获取代理列表
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private System.Collections.Generic.List<ProxyModule.ProxyModel> GetProxyList(out string error)
        {
            error = "";
            //代理API
            string url = "http://api.proxyservice.example/ip/accept2";
            Lv.Http.HttpProc http = new Lv.Http.HttpProc();

            //PHP加密
            http.Address = url;
            http.Encoding = System.Text.Encoding.UTF8;
            http.TimeOut = 20;
            http.BinaryData = Lv.Crypt.Php_Encrypt_ToBytes(this.tt, "YOUR_ENCRYPTION_KEY");
            http.ContentType = "application/x-www-form-urlencoded";
            http.Proc();
            
            //加载IP列表
            if (http.StatusCode != 200)
            {
                error = "数据获取错误，错误码：" + http.StatusCode;
                return null;
            }

            //反序列化
            System.Collections.Generic.List<ProxyModule.ProxyModel> list = new System.Collections.Generic.List<ProxyModule.ProxyModel>();
            string json = System.Text.RegularExpressions.Regex.Unescape(Lv.Crypt.Php_Decrypt(http.RawHtml, "YOUR_ENCRYPTION_KEY"));
            IPReturn ipreturn = LitJson.JsonMapper.ToObject<IPReturn>(json);

            //判断返回状态
            if (ipreturn.Status != 200)
            {
                error = "数据获取错误：" + ipreturn.Error;
                return null;
            }

            //封装对象列表
            foreach (IPInfo current in ipreturn.IPlist)
            {
                ProxyModule.ProxyModel proxyModel = new ProxyModule.ProxyModel();
                proxyModel.IP = current.Proxy_IP;
                proxyModel.Port = int.Parse(current.Proxy_Port);
                proxyModel.isLVProxy = ProxyModule.ProxyFrom.dorvavik;
                proxyModel.Type = ((current.Proxy_Type == "2") ? ProxyModule.ProxyType.SOCKS5 : ((current.Proxy_Type == "1") ? ProxyModule.ProxyType.HTTP : ProxyModule.ProxyType.HTTPS));
                proxyModel.UserName = current.Proxy_User;
                proxyModel.PassWord = current.Proxy_Pwd;
                list.Add(proxyModel);
            }
            
            return list;
        }

        /// <summary>
        /// IP列表刷新回调
        /// </summary>
        /// <param name="proxies"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnProxyListRefreshed(System.Collections.Generic.List<ProxyModule.ProxyModel> proxies)
        {
            if (proxies != null && proxies.Count > 0)
            {
                this.ShowMessage(string.Format("[{0}]更新代理列表成功，新获取代理数：{1}", System.DateTime.Now.ToString("HH:mm"), proxies.Count), false);
                Fiddler.CONFIG.UpdateLVProxyList(proxies);
                this.zf();
            }
            this.xv.Text = "刷新列表";
            this.xv.Enabled = true;
            
            //防止验证失败导致定时器失效
            if (this.ts != null && !this.ts.Enabled)
            {
                this.ts.Enabled = true;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnConfigChanged(object sender, System.EventArgs e)
        {
            this.SaveConfig();
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SaveConfig()
        {
            ProxyConfig.IsOnUse = this.ye.Value;
            ProxyConfig.IsRefreshByTime = this.xz.Checked;
            ProxyConfig.RefreshInterval = this.ya.Value;
            ProxyConfig.IsRefreshByCount = this.xw.Checked;
            ProxyConfig.RefreshCount = this.numChgProxyCount.Value;
            ProxyConfig.BatchCount = this.xs.Value;
            ProxyConfig.AcceptCost = this.xk.Value;
            ProxyConfig.ProxySecretLevel = this.xn.SelectedIndex;
            ProxyConfig.Save();
        }

        /// <summary>
        /// 加载配置
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LoadConfig()
        {
            //初始化配置
            ProxyConfig.Init();

            //组件值初始化
            this.yi.Text = ProxyConfig.UserName;
            this.yh.Text = ProxyConfig.UserPwd;
            this.yo.Checked = ProxyConfig.RemeberPwd;
            this.yn.Checked = ProxyConfig.AutoLogin;
            this.ye.Value = ProxyConfig.IsOnUse;
            this.xz.Checked = ProxyConfig.IsRefreshByTime;
            this.ya.Value = ProxyConfig.RefreshInterval;
            this.xw.Checked = ProxyConfig.IsRefreshByCount;
            this.numChgProxyCount.Value = ProxyConfig.RefreshCount;
            this.xs.Value = ProxyConfig.BatchCount;
            this.xk.Value = ProxyConfig.AcceptCost;
            this.xn.SelectedIndex = ProxyConfig.ProxySecretLevel;
            
            //加载后立刻登陆
            if (this.yn.Checked)
            {
                this.abb(null, null);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowMessage(string message, bool isError = false)
        {
            MainForm.r state = new MainForm.r();
            state.acx = this;
            state.isError = isError;
            state.message = message;
            if (!base.IsHandleCreated)
            {
                return;
            }
            this.BeginInvoke(new System.Windows.Forms.MethodInvoker(state.acy));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ClearLog(object sender, System.EventArgs e)
        {
            this.xa.Clear();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Recharge(object sender, System.EventArgs e)
        {
			//充值
			if (this.IsStartByChargeClient)
			{
				System.Diagnostics.Process.Start("http://web.recharge.example/api/partner/dynamic_link?key=PARTNER_KEY_TWO");
			}
			else
			{
				System.Diagnostics.Process.Start("http://web.recharge.example/api/partner/dynamic_link?key=PARTNER_KEY_ONE");
			}
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ToggleProxyInputs(object sender, System.EventArgs e)
        {
            this.uv.Enabled = !this.yv.Checked;
            this.uq.Enabled = !this.yv.Checked;
            this.ys.Enabled = !this.yv.Checked;
            this.vm.Enabled = !this.yv.Checked;
        }

        /// <summary>
        /// 清理所有正在使用的资源。覆盖 Form.Dispose
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (tu != null))
                tu.Dispose();

            base.Dispose(disposing);
        }
    }
}
