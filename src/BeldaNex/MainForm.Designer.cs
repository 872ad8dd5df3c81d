using System;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using DevComponents.Editors;

namespace BeldaNex
{
    public partial class MainForm : System.Windows.Forms.Form
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnProxyPoolSwitchChanged(object sender, System.EventArgs e)
        {
            if (!this.isLogin)
            {
                this.switchButton5.Value = false;
                this.ShowMessage(string.Empty, true);
            }
            else
            {
                //开启代理池同时，获取一次代理资源
                if (this.switchButton5.Value)
                {

                    this.SaveConfig();
                    this.isRefreshPort = ProxyConfig.IsRefreshByCount;
                    this.RefreshProxyList(null, null);
                    //判断是否启用定时
                    if (ProxyConfig.IsRefreshByTime)
                    {
                        this.refreshTimer = new System.Windows.Forms.Timer();
                        this.refreshTimer.Interval = ProxyConfig.RefreshInterval * 60 * 1000;
                        this.refreshTimer.Tick += this.RefreshProxyList;
                        this.refreshTimer.Enabled = true;
                    }
                    this.SetRefreshOptionsEnabled(false);
                }
                else
                {
                    this.ShowMessage(string.Empty, false);
                    this.isRefreshPort = false;
                    if (this.refreshTimer != null)
                    {
                        this.refreshTimer.Dispose();
                        this.refreshTimer = null;
                    }
                    this.SetRefreshOptionsEnabled(true);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetRefreshOptionsEnabled(bool enabled)
        {
            this.radioButton2.Enabled = enabled;
            this.radioButton1.Enabled = enabled;
            this.numChgProxyCount.Enabled = enabled;
            this.integerInput3.Enabled = enabled;
            this.integerInput2.Enabled = enabled;
            this.integerInput1.Enabled = enabled;
            this.comboBoxEx1.Enabled = enabled;
        }

        //刷新服务器代理IP
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RefreshProxyList(object sender, System.EventArgs e)
        {
            if (!this.isLogin)
            {
                this.ShowMessage(string.Empty, true);
            }
            else
            {
                if (this.refreshTimer != null && this.refreshTimer.Enabled)
                {
                    this.refreshTimer.Enabled = false;
                }
                //每次刷新都会覆盖配置到服务端
                this.SaveConfig();
                this.buttonX9.Text = "刷新列表...";
                this.buttonX9.Enabled = false;

                //构造提交数据
                this.postData = string.Format("batchCount={0}", this.integerInput2.Value);
                //获得筛选代理的匿名等级
                if (this.comboBoxEx1.SelectedIndex > 0)
                {
                    this.postData += string.Format("&secretLevel={0}", this.comboBoxEx1.SelectedIndex - 1);
                }

                //开启线程
                new System.Threading.Thread(this.FetchProxyListThread).Start();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void FetchProxyListThread()
        {
            string error = string.Empty;
            
            //获取代理列表
            System.Collections.Generic.List<ProxyModule.ProxyModel> list = null;
            try
            {
                list = this.GetProxyList(out error);
            }
            catch (System.Exception exception)
            {
                error = "数据获取错误：" + exception.Message;
            }
            if (!string.IsNullOrEmpty(error))
            {
                this.ShowMessage(error, true);
            }
            
            //清除所有已获取的服务端代理
            Fiddler.CONFIG.RemoveProxys(ProxyModule.ProxyFrom.dorvavik);
            base.BeginInvoke(new MainForm.delegateRefreshLVProxy(this.VerifyProxies), new object[]
            {
                list
            });
            
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void VerifyProxies(System.Collections.Generic.List<ProxyModule.ProxyModel> proxies)
        {
            if (proxies != null && proxies.Count > 0)
            {
                foreach (ProxyModule.ProxyModel proxy in proxies)
                {
                    this.mgr.AddTask(new System.Threading.ParameterizedThreadStart(this.DoWork_ReValidate), proxy, null);
                }
                this.mgr.AllTaskFinished += new System.EventHandler<System.EventArgs>(this._btnValidateOver);
                this.isRunValidate = true;
                this.ModeProxyValidationButton(false);
                this.buttonItem1.Symbol = "\uF05E";
                this.buttonItem1.Tooltip = "取消验证";
                this.mgr.StartAll();
            }
            base.BeginInvoke(new MainForm.delegateRefreshLVProxy(this.OnProxyListRefreshed), new object[]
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
            int statusCode;
            IPReturn ipreturn = this.PostService(url, this.postData, out statusCode);
            
            //加载IP列表
            if (statusCode != 200)
            {
                error = "数据获取错误，错误码：" + statusCode;
                return null;
            }

            //反序列化
            System.Collections.Generic.List<ProxyModule.ProxyModel> list = new System.Collections.Generic.List<ProxyModule.ProxyModel>();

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
                this.ReloadProxyInfo();
            }
            this.buttonX9.Text = "刷新列表";
            this.buttonX9.Enabled = true;
            
            //防止验证失败导致定时器失效
            if (this.refreshTimer != null && !this.refreshTimer.Enabled)
            {
                this.refreshTimer.Enabled = true;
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
            ProxyConfig.IsOnUse = this.switchButton5.Value;
            ProxyConfig.IsRefreshByTime = this.radioButton2.Checked;
            ProxyConfig.RefreshInterval = this.integerInput3.Value;
            ProxyConfig.IsRefreshByCount = this.radioButton1.Checked;
            ProxyConfig.RefreshCount = this.numChgProxyCount.Value;
            ProxyConfig.BatchCount = this.integerInput2.Value;
            ProxyConfig.AcceptCost = this.integerInput1.Value;
            ProxyConfig.ProxySecretLevel = this.comboBoxEx1.SelectedIndex;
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
            this.textBoxX6.Text = ProxyConfig.UserName;
            this.textBoxX5.Text = ProxyConfig.UserPwd;
            this.checkBoxX2.Checked = ProxyConfig.RemeberPwd;
            this.checkBoxX1.Checked = ProxyConfig.AutoLogin;
            this.switchButton5.Value = ProxyConfig.IsOnUse;
            this.radioButton2.Checked = ProxyConfig.IsRefreshByTime;
            this.integerInput3.Value = ProxyConfig.RefreshInterval;
            this.radioButton1.Checked = ProxyConfig.IsRefreshByCount;
            this.numChgProxyCount.Value = ProxyConfig.RefreshCount;
            this.integerInput2.Value = ProxyConfig.BatchCount;
            this.integerInput1.Value = ProxyConfig.AcceptCost;
            this.comboBoxEx1.SelectedIndex = ProxyConfig.ProxySecretLevel;
            
            //加载后立刻登陆
            if (this.checkBoxX1.Checked)
            {
                this.Login(null, null);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowMessage(string message, bool isError = false)
        {
            MainForm.MessageState state = new MainForm.MessageState();
            state.form = this;
            state.isError = isError;
            state.message = message;
            if (!base.IsHandleCreated)
            {
                return;
            }
            this.BeginInvoke(new System.Windows.Forms.MethodInvoker(state.Show));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ClearLog(object sender, System.EventArgs e)
        {
            this.richTextBoxLog.Clear();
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
            this.textBoxX2.Enabled = !this.checkNoValidate.Checked;
            this.numValidateTimeOut.Enabled = !this.checkNoValidate.Checked;
            this.numAutoReject.Enabled = !this.checkNoValidate.Checked;
            this.textBoxX3.Enabled = !this.checkNoValidate.Checked;
        }

        /// <summary>
        /// 清理所有正在使用的资源。覆盖 Form.Dispose
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.superTabControl1 = new SuperTabControl();
            this.superTabControlPanel1 = new SuperTabControlPanel();
            this.superTabControlPanel2 = new SuperTabControlPanel();
            this.superTabControlPanel3 = new SuperTabControlPanel();
            this.superTabControlPanel4 = new SuperTabControlPanel();
            this.superTabControlPanel5 = new SuperTabControlPanel();
            this.superTabItem1 = new SuperTabItem();
            this.superTabItem2 = new SuperTabItem();
            this.superTabItem3 = new SuperTabItem();
            this.superTabItem4 = new SuperTabItem();
            this.superTabItem5 = new SuperTabItem();
            this.itemPanel1 = new ItemPanel();
            this.buttonItem34 = new ButtonItem();
            this.buttonItem18 = new ButtonItem();
            this.buttonItem88 = new ButtonItem();
            this.buttonItem93 = new ButtonItem();
            this.buttonItem94 = new ButtonItem();
            this.buttonItem1 = new ButtonItem();
            this.buttonItem95 = new ButtonItem();
            this.dgvProxyInfo = new DataGridViewX();
            this.dataGridViewCheckBoxXColumn1 = new DataGridViewCheckBoxXColumn();
            this.dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn4 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn5 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn6 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn7 = new DataGridViewTextBoxColumn();
            this.groupPanel1 = new GroupPanel();
            this.labelX1 = new LabelX();
            this.switchButtonUseCache = new SwitchButton();
            this.buttonX1 = new ButtonX();
            this.buttonX2 = new ButtonX();
            this.buttonX3 = new ButtonX();
            this.dataGridViewX1 = new DataGridViewX();
            this.dataGridViewCheckBoxXColumn2 = new DataGridViewCheckBoxXColumn();
            this.dataGridViewTextBoxColumn8 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn9 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn10 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn11 = new DataGridViewTextBoxColumn();
            this.labelX12 = new LabelX();
            this.numLocalPort = new IntegerInput();
            this.labelX13 = new LabelX();
            this.switchButton3 = new SwitchButton();
            this.groupPanel2 = new GroupPanel();
            this.labelX5 = new LabelX();
            this.textBoxX2 = new TextBoxX();
            this.labelX6 = new LabelX();
            this.textBoxX3 = new TextBoxX();
            this.labelX4 = new LabelX();
            this.numValidateTimeOut = new IntegerInput();
            this.labelX29 = new LabelX();
            this.numAutoReject = new IntegerInput();
            this.checkNoValidate = new CheckBoxX();
            this.groupPanel3 = new GroupPanel();
            this.labelX7 = new LabelX();
            this.switchButton1 = new SwitchButton();
            this.labelX10 = new LabelX();
            this.cbNetWork = new ComboBoxEx();
            this.buttonX5 = new ButtonX();
            this.buttonX6 = new ButtonX();
            this.checkBox10 = new RadioButton();
            this.numByTimerReconnect = new IntegerInput();
            this.labelX8 = new LabelX();
            this.checkBox11 = new RadioButton();
            this.textBoxX4 = new TextBoxX();
            this.labelX9 = new LabelX();
            this.buttonX7 = new ButtonX();
            this.richTextBoxLog = new RichTextBox();
            this.buttonX4 = new ButtonX();
            this.groupPanel5 = new GroupPanel();
            this.labelX26 = new LabelX();
            this.textBoxX6 = new TextBoxX();
            this.labelX25 = new LabelX();
            this.textBoxX5 = new TextBoxX();
            this.checkBoxX2 = new CheckBoxX();
            this.checkBoxX1 = new CheckBoxX();
            this.buttonX10 = new ButtonX();
            this.buttonX8 = new ButtonX();
            this.labelX27 = new LabelX();
            this.groupPanel4 = new GroupPanel();
            this.labelX24 = new LabelX();
            this.switchButton5 = new SwitchButton();
            this.labelX17 = new LabelX();
            this.integerInput2 = new IntegerInput();
            this.labelX15 = new LabelX();
            this.comboBoxEx1 = new ComboBoxEx();
            this.comboItem2 = new ComboItem();
            this.comboItem3 = new ComboItem();
            this.comboItem4 = new ComboItem();
            this.comboItem5 = new ComboItem();
            this.labelX16 = new LabelX();
            this.integerInput1 = new IntegerInput();
            this.radioButton2 = new RadioButton();
            this.integerInput3 = new IntegerInput();
            this.labelX21 = new LabelX();
            this.radioButton1 = new RadioButton();
            this.numChgProxyCount = new IntegerInput();
            this.labelX20 = new LabelX();
            this.buttonX9 = new ButtonX();
            this.timerReconnect = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dgvProxyInfo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewX1)).BeginInit();
            this.SuspendLayout();
            // 
            // superTabControl1
            // 
            this.superTabControl1.Controls.Add(this.superTabControlPanel1);
            this.superTabControl1.Controls.Add(this.superTabControlPanel2);
            this.superTabControl1.Controls.Add(this.superTabControlPanel3);
            this.superTabControl1.Controls.Add(this.superTabControlPanel4);
            this.superTabControl1.Controls.Add(this.superTabControlPanel5);
            this.superTabControl1.Dock = DockStyle.Fill;
            this.superTabControl1.Tabs.AddRange(new BaseItem[] {
            this.superTabItem1,
            this.superTabItem2,
            this.superTabItem3,
            this.superTabItem4,
            this.superTabItem5});
            this.superTabControlPanel1.TabItem = this.superTabItem1;
            this.superTabControlPanel2.TabItem = this.superTabItem2;
            this.superTabControlPanel3.TabItem = this.superTabItem3;
            this.superTabControlPanel4.TabItem = this.superTabItem4;
            this.superTabControlPanel5.TabItem = this.superTabItem5;
            this.superTabItem1.AttachedControl = this.superTabControlPanel1;
            this.superTabItem1.Text = "代理列表";
            this.superTabItem2.AttachedControl = this.superTabControlPanel2;
            this.superTabItem2.Text = "页面缓存";
            this.superTabItem3.AttachedControl = this.superTabControlPanel3;
            this.superTabItem3.Text = "设置";
            this.superTabItem4.AttachedControl = this.superTabControlPanel4;
            this.superTabItem4.Text = "日志";
            this.superTabItem5.AttachedControl = this.superTabControlPanel5;
            this.superTabItem5.Text = "代理服务器";
            // 
            // superTabControlPanel1 代理列表
            // 
            this.superTabControlPanel1.Controls.Add(this.dgvProxyInfo);
            this.superTabControlPanel1.Controls.Add(this.itemPanel1);
            this.itemPanel1.Dock = DockStyle.Top;
            this.itemPanel1.Size = new Size(760, 32);
            this.itemPanel1.Items.AddRange(new BaseItem[] {
            this.buttonItem34,
            this.buttonItem18,
            this.buttonItem88,
            this.buttonItem93,
            this.buttonItem94,
            this.buttonItem1,
            this.buttonItem95});
            this.buttonItem34.Text = "添加";
            this.buttonItem34.Click += new EventHandler(this.buttonItem34_Click);
            this.buttonItem18.Text = "编辑";
            this.buttonItem18.Click += new EventHandler(this.buttonItem18_Click);
            this.buttonItem88.Text = "删除";
            this.buttonItem88.Click += new EventHandler(this.buttonItem4_Click);
            this.buttonItem93.Text = "导入";
            this.buttonItem93.Click += new EventHandler(this.buttonItem93_Click);
            this.buttonItem94.Text = "验证未验证";
            this.buttonItem94.Click += new EventHandler(this.buttonItem94_Click);
            this.buttonItem1.Tooltip = "批量验证";
            this.buttonItem1.Click += new EventHandler(this.btnValidate_Click);
            this.buttonItem95.Text = "刷新";
            this.buttonItem95.Click += new EventHandler(this.buttonItem95_Click);
            this.dgvProxyInfo.AllowUserToAddRows = false;
            this.dgvProxyInfo.AllowUserToDeleteRows = false;
            this.dgvProxyInfo.Columns.AddRange(new DataGridViewColumn[] {
            this.dataGridViewCheckBoxXColumn1,
            this.dataGridViewTextBoxColumn1,
            this.dataGridViewTextBoxColumn2,
            this.dataGridViewTextBoxColumn3,
            this.dataGridViewTextBoxColumn4,
            this.dataGridViewTextBoxColumn5,
            this.dataGridViewTextBoxColumn6,
            this.dataGridViewTextBoxColumn7});
            this.dgvProxyInfo.Dock = DockStyle.Fill;
            this.dgvProxyInfo.RowHeadersVisible = false;
            this.dgvProxyInfo.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewCheckBoxXColumn1.Width = 30;
            this.dataGridViewTextBoxColumn1.HeaderText = "类型";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn2.HeaderText = "IP";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            this.dataGridViewTextBoxColumn2.Width = 120;
            this.dataGridViewTextBoxColumn3.HeaderText = "端口";
            this.dataGridViewTextBoxColumn3.ReadOnly = true;
            this.dataGridViewTextBoxColumn3.Width = 60;
            this.dataGridViewTextBoxColumn4.HeaderText = "用户名";
            this.dataGridViewTextBoxColumn4.ReadOnly = true;
            this.dataGridViewTextBoxColumn5.HeaderText = "密码";
            this.dataGridViewTextBoxColumn5.ReadOnly = true;
            this.dataGridViewTextBoxColumn6.HeaderText = "域";
            this.dataGridViewTextBoxColumn6.ReadOnly = true;
            this.dataGridViewTextBoxColumn7.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn7.HeaderText = "状态";
            this.dataGridViewTextBoxColumn7.ReadOnly = true;
            // 
            // superTabControlPanel2 页面缓存
            // 
            this.superTabControlPanel2.Controls.Add(this.dataGridViewX1);
            this.superTabControlPanel2.Controls.Add(this.groupPanel1);
            this.groupPanel1.Controls.Add(this.labelX1);
            this.groupPanel1.Controls.Add(this.switchButtonUseCache);
            this.groupPanel1.Controls.Add(this.buttonX1);
            this.groupPanel1.Controls.Add(this.buttonX2);
            this.groupPanel1.Controls.Add(this.buttonX3);
            this.groupPanel1.Dock = DockStyle.Top;
            this.groupPanel1.Size = new Size(760, 56);
            this.groupPanel1.Text = "页面缓存规则";
            this.labelX1.Location = new Point(8, 6);
            this.labelX1.Size = new Size(90, 23);
            this.labelX1.Text = "启用页面缓存";
            this.switchButtonUseCache.Location = new Point(100, 4);
            this.switchButtonUseCache.Size = new Size(66, 25);
            this.switchButtonUseCache.ValueChanged += new EventHandler(this.switchButtonUseCache_ValueChanged);
            this.buttonX1.Location = new Point(200, 4);
            this.buttonX1.Size = new Size(70, 25);
            this.buttonX1.Text = "添加";
            this.buttonX1.Click += new EventHandler(this.buttonX1_Click);
            this.buttonX2.Location = new Point(280, 4);
            this.buttonX2.Size = new Size(70, 25);
            this.buttonX2.Text = "编辑";
            this.buttonX2.Click += new EventHandler(this.buttonX2_Click);
            this.buttonX3.Location = new Point(360, 4);
            this.buttonX3.Size = new Size(70, 25);
            this.buttonX3.Text = "删除";
            this.buttonX3.Click += new EventHandler(this.buttonX3_Click);
            this.dataGridViewX1.AllowUserToAddRows = false;
            this.dataGridViewX1.AllowUserToDeleteRows = false;
            this.dataGridViewX1.Columns.AddRange(new DataGridViewColumn[] {
            this.dataGridViewCheckBoxXColumn2,
            this.dataGridViewTextBoxColumn8,
            this.dataGridViewTextBoxColumn9,
            this.dataGridViewTextBoxColumn10,
            this.dataGridViewTextBoxColumn11});
            this.dataGridViewX1.Dock = DockStyle.Fill;
            this.dataGridViewX1.RowHeadersVisible = false;
            this.dataGridViewX1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewCheckBoxXColumn2.Width = 30;
            this.dataGridViewTextBoxColumn8.HeaderText = "网址包含";
            this.dataGridViewTextBoxColumn8.ReadOnly = true;
            this.dataGridViewTextBoxColumn8.Width = 220;
            this.dataGridViewTextBoxColumn9.HeaderText = "内容包含";
            this.dataGridViewTextBoxColumn9.ReadOnly = true;
            this.dataGridViewTextBoxColumn9.Width = 220;
            this.dataGridViewTextBoxColumn10.HeaderText = "缓存时间(分钟)";
            this.dataGridViewTextBoxColumn10.ReadOnly = true;
            this.dataGridViewTextBoxColumn10.Width = 110;
            this.dataGridViewTextBoxColumn11.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn11.HeaderText = "缓存页数";
            this.dataGridViewTextBoxColumn11.ReadOnly = true;
            // 
            // superTabControlPanel3 设置
            // 
            this.superTabControlPanel3.Controls.Add(this.labelX12);
            this.superTabControlPanel3.Controls.Add(this.numLocalPort);
            this.superTabControlPanel3.Controls.Add(this.labelX13);
            this.superTabControlPanel3.Controls.Add(this.switchButton3);
            this.superTabControlPanel3.Controls.Add(this.groupPanel2);
            this.superTabControlPanel3.Controls.Add(this.groupPanel3);
            this.superTabControlPanel3.Controls.Add(this.buttonX7);
            this.labelX12.Location = new Point(12, 12);
            this.labelX12.Size = new Size(80, 23);
            this.labelX12.Text = "本地端口";
            this.numLocalPort.Location = new Point(100, 12);
            this.numLocalPort.MaxValue = 65535;
            this.numLocalPort.MinValue = 1;
            this.numLocalPort.Size = new Size(80, 21);
            this.labelX13.Location = new Point(220, 12);
            this.labelX13.Size = new Size(90, 23);
            this.labelX13.Text = "代理使用顺序";
            this.switchButton3.Location = new Point(320, 10);
            this.switchButton3.OffText = "顺序";
            this.switchButton3.OnText = "随机";
            this.switchButton3.Size = new Size(66, 25);
            this.groupPanel2.Controls.Add(this.labelX5);
            this.groupPanel2.Controls.Add(this.textBoxX2);
            this.groupPanel2.Controls.Add(this.labelX6);
            this.groupPanel2.Controls.Add(this.textBoxX3);
            this.groupPanel2.Controls.Add(this.labelX4);
            this.groupPanel2.Controls.Add(this.numValidateTimeOut);
            this.groupPanel2.Controls.Add(this.labelX29);
            this.groupPanel2.Controls.Add(this.numAutoReject);
            this.groupPanel2.Controls.Add(this.checkNoValidate);
            this.groupPanel2.Location = new Point(8, 44);
            this.groupPanel2.Size = new Size(750, 116);
            this.groupPanel2.Text = "代理验证";
            this.labelX5.Location = new Point(8, 6);
            this.labelX5.Size = new Size(80, 23);
            this.labelX5.Text = "验证网址";
            this.textBoxX2.Location = new Point(96, 6);
            this.textBoxX2.Size = new Size(380, 21);
            this.labelX6.Location = new Point(8, 34);
            this.labelX6.Size = new Size(80, 23);
            this.labelX6.Text = "返回内容包含";
            this.textBoxX3.Location = new Point(96, 34);
            this.textBoxX3.Size = new Size(380, 21);
            this.labelX4.Location = new Point(496, 6);
            this.labelX4.Size = new Size(130, 23);
            this.labelX4.Text = "验证超时(秒)";
            this.numValidateTimeOut.Location = new Point(630, 6);
            this.numValidateTimeOut.MinValue = 1;
            this.numValidateTimeOut.Size = new Size(70, 21);
            this.labelX29.Location = new Point(496, 34);
            this.labelX29.Size = new Size(130, 23);
            this.labelX29.Text = "失败几次后设为不可用";
            this.numAutoReject.Location = new Point(630, 34);
            this.numAutoReject.MinValue = 0;
            this.numAutoReject.Size = new Size(70, 21);
            this.checkNoValidate.Location = new Point(8, 62);
            this.checkNoValidate.Size = new Size(300, 23);
            this.checkNoValidate.Text = "免验证（新代理不验证，直接可用）";
            this.checkNoValidate.CheckedChanged += new EventHandler(this.ToggleProxyInputs);
            this.groupPanel3.Controls.Add(this.labelX7);
            this.groupPanel3.Controls.Add(this.switchButton1);
            this.groupPanel3.Controls.Add(this.labelX10);
            this.groupPanel3.Controls.Add(this.cbNetWork);
            this.groupPanel3.Controls.Add(this.buttonX5);
            this.groupPanel3.Controls.Add(this.buttonX6);
            this.groupPanel3.Controls.Add(this.checkBox10);
            this.groupPanel3.Controls.Add(this.numByTimerReconnect);
            this.groupPanel3.Controls.Add(this.labelX8);
            this.groupPanel3.Controls.Add(this.checkBox11);
            this.groupPanel3.Controls.Add(this.textBoxX4);
            this.groupPanel3.Controls.Add(this.labelX9);
            this.groupPanel3.Location = new Point(8, 168);
            this.groupPanel3.Size = new Size(750, 124);
            this.groupPanel3.Text = "ADSL拨号";
            this.labelX7.Location = new Point(8, 6);
            this.labelX7.Size = new Size(80, 23);
            this.labelX7.Text = "启用ADSL";
            this.switchButton1.Location = new Point(96, 4);
            this.switchButton1.Size = new Size(66, 25);
            this.labelX10.Location = new Point(190, 6);
            this.labelX10.Size = new Size(60, 23);
            this.labelX10.Text = "连接名称";
            this.cbNetWork.Location = new Point(256, 6);
            this.cbNetWork.Size = new Size(160, 21);
            this.buttonX5.Location = new Point(430, 4);
            this.buttonX5.Size = new Size(80, 25);
            this.buttonX5.Text = "重新拨号";
            this.buttonX5.Click += new EventHandler(this.buttonX5_Click);
            this.buttonX6.Location = new Point(520, 4);
            this.buttonX6.Size = new Size(80, 25);
            this.buttonX6.Text = "断开";
            this.buttonX6.Click += new EventHandler(this.buttonX6_Click);
            this.checkBox10.Location = new Point(8, 38);
            this.checkBox10.Size = new Size(120, 23);
            this.checkBox10.Text = "定时拨号，每隔";
            this.numByTimerReconnect.Location = new Point(130, 38);
            this.numByTimerReconnect.MinValue = 1;
            this.numByTimerReconnect.Size = new Size(70, 21);
            this.labelX8.Location = new Point(206, 38);
            this.labelX8.Size = new Size(40, 23);
            this.labelX8.Text = "分钟";
            this.checkBox11.Location = new Point(8, 68);
            this.checkBox11.Size = new Size(120, 23);
            this.checkBox11.Text = "返回内容包含";
            this.textBoxX4.Location = new Point(130, 68);
            this.textBoxX4.Size = new Size(280, 21);
            this.labelX9.Location = new Point(416, 68);
            this.labelX9.Size = new Size(80, 23);
            this.labelX9.Text = "时重新拨号";
            this.buttonX7.Location = new Point(8, 300);
            this.buttonX7.Size = new Size(90, 27);
            this.buttonX7.Text = "保存";
            this.buttonX7.Click += new EventHandler(this.buttonX7_Click);
            // 
            // superTabControlPanel4 日志
            // 
            this.superTabControlPanel4.Controls.Add(this.richTextBoxLog);
            this.superTabControlPanel4.Controls.Add(this.buttonX4);
            this.richTextBoxLog.Dock = DockStyle.Fill;
            this.richTextBoxLog.ReadOnly = true;
            this.buttonX4.Dock = DockStyle.Bottom;
            this.buttonX4.Size = new Size(760, 27);
            this.buttonX4.Text = "清空日志";
            this.buttonX4.Click += new EventHandler(this.ClearLog);
            // 
            // superTabControlPanel5 代理服务器
            // 
            this.superTabControlPanel5.Controls.Add(this.groupPanel5);
            this.superTabControlPanel5.Controls.Add(this.groupPanel4);
            this.groupPanel5.Controls.Add(this.labelX26);
            this.groupPanel5.Controls.Add(this.textBoxX6);
            this.groupPanel5.Controls.Add(this.labelX25);
            this.groupPanel5.Controls.Add(this.textBoxX5);
            this.groupPanel5.Controls.Add(this.checkBoxX2);
            this.groupPanel5.Controls.Add(this.checkBoxX1);
            this.groupPanel5.Controls.Add(this.buttonX10);
            this.groupPanel5.Controls.Add(this.buttonX8);
            this.groupPanel5.Controls.Add(this.labelX27);
            this.groupPanel5.Location = new Point(8, 8);
            this.groupPanel5.Size = new Size(750, 90);
            this.groupPanel5.Text = "账号";
            this.labelX26.Location = new Point(8, 6);
            this.labelX26.Size = new Size(50, 23);
            this.labelX26.Text = "用户名";
            this.textBoxX6.Location = new Point(60, 6);
            this.textBoxX6.Size = new Size(140, 21);
            this.labelX25.Location = new Point(214, 6);
            this.labelX25.Size = new Size(40, 23);
            this.labelX25.Text = "密码";
            this.textBoxX5.Location = new Point(256, 6);
            this.textBoxX5.PasswordChar = '*';
            this.textBoxX5.Size = new Size(140, 21);
            this.checkBoxX2.Location = new Point(410, 6);
            this.checkBoxX2.Size = new Size(80, 23);
            this.checkBoxX2.Text = "记住密码";
            this.checkBoxX1.Location = new Point(494, 6);
            this.checkBoxX1.Size = new Size(80, 23);
            this.checkBoxX1.Text = "自动登录";
            this.buttonX10.Location = new Point(580, 4);
            this.buttonX10.Size = new Size(70, 25);
            this.buttonX10.Text = "登录";
            this.buttonX10.Click += new EventHandler(this.Login);
            this.buttonX8.Location = new Point(660, 4);
            this.buttonX8.Size = new Size(70, 25);
            this.buttonX8.Text = "充值";
            this.buttonX8.Click += new EventHandler(this.Recharge);
            this.labelX27.Location = new Point(8, 36);
            this.labelX27.Size = new Size(720, 23);
            this.groupPanel4.Controls.Add(this.labelX24);
            this.groupPanel4.Controls.Add(this.switchButton5);
            this.groupPanel4.Controls.Add(this.labelX17);
            this.groupPanel4.Controls.Add(this.integerInput2);
            this.groupPanel4.Controls.Add(this.labelX15);
            this.groupPanel4.Controls.Add(this.comboBoxEx1);
            this.groupPanel4.Controls.Add(this.labelX16);
            this.groupPanel4.Controls.Add(this.integerInput1);
            this.groupPanel4.Controls.Add(this.radioButton2);
            this.groupPanel4.Controls.Add(this.integerInput3);
            this.groupPanel4.Controls.Add(this.labelX21);
            this.groupPanel4.Controls.Add(this.radioButton1);
            this.groupPanel4.Controls.Add(this.numChgProxyCount);
            this.groupPanel4.Controls.Add(this.labelX20);
            this.groupPanel4.Controls.Add(this.buttonX9);
            this.groupPanel4.Location = new Point(8, 106);
            this.groupPanel4.Size = new Size(750, 150);
            this.groupPanel4.Text = "代理池";
            this.labelX24.Location = new Point(8, 6);
            this.labelX24.Size = new Size(80, 23);
            this.labelX24.Text = "启用代理池";
            this.switchButton5.Location = new Point(90, 4);
            this.switchButton5.Size = new Size(66, 25);
            this.switchButton5.ValueChanged += new EventHandler(this.OnProxyPoolSwitchChanged);
            this.labelX17.Location = new Point(180, 6);
            this.labelX17.Size = new Size(80, 23);
            this.labelX17.Text = "每次获取数量";
            this.integerInput2.Location = new Point(262, 6);
            this.integerInput2.MinValue = 1;
            this.integerInput2.Size = new Size(60, 21);
            this.integerInput2.Leave += new EventHandler(this.OnConfigChanged);
            this.labelX15.Location = new Point(340, 6);
            this.labelX15.Size = new Size(60, 23);
            this.labelX15.Text = "匿名等级";
            this.comboBoxEx1.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxEx1.Items.AddRange(new object[] {
            this.comboItem2,
            this.comboItem3,
            this.comboItem4,
            this.comboItem5});
            this.comboBoxEx1.Location = new Point(402, 6);
            this.comboBoxEx1.Size = new Size(100, 21);
            this.comboBoxEx1.SelectionChangeCommitted += new EventHandler(this.OnConfigChanged);
            this.comboItem2.Text = "全部";
            this.comboItem3.Text = "透明";
            this.comboItem4.Text = "普通匿名";
            this.comboItem5.Text = "高级匿名";
            this.labelX16.Location = new Point(520, 6);
            this.labelX16.Size = new Size(100, 23);
            this.labelX16.Text = "可接受耗时(毫秒)";
            this.integerInput1.Location = new Point(622, 6);
            this.integerInput1.MinValue = 0;
            this.integerInput1.Size = new Size(70, 21);
            this.integerInput1.Leave += new EventHandler(this.OnConfigChanged);
            this.radioButton2.Location = new Point(8, 40);
            this.radioButton2.Size = new Size(170, 23);
            this.radioButton2.Text = "按时间刷新，每隔";
            this.radioButton2.Click += new EventHandler(this.OnConfigChanged);
            this.integerInput3.Location = new Point(180, 40);
            this.integerInput3.MinValue = 1;
            this.integerInput3.Size = new Size(60, 21);
            this.integerInput3.Leave += new EventHandler(this.OnConfigChanged);
            this.labelX21.Location = new Point(246, 40);
            this.labelX21.Size = new Size(40, 23);
            this.labelX21.Text = "分钟";
            this.radioButton1.Location = new Point(8, 70);
            this.radioButton1.Size = new Size(170, 23);
            this.radioButton1.Text = "按请求数刷新，每个代理";
            this.radioButton1.Click += new EventHandler(this.OnConfigChanged);
            this.numChgProxyCount.Location = new Point(180, 70);
            this.numChgProxyCount.MinValue = 1;
            this.numChgProxyCount.Size = new Size(60, 21);
            this.numChgProxyCount.Leave += new EventHandler(this.OnConfigChanged);
            this.labelX20.Location = new Point(246, 70);
            this.labelX20.Size = new Size(40, 23);
            this.labelX20.Text = "次";
            this.buttonX9.Location = new Point(8, 100);
            this.buttonX9.Size = new Size(90, 27);
            this.buttonX9.Text = "刷新列表";
            this.buttonX9.Click += new EventHandler(this.RefreshProxyList);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(784, 480);
            this.Controls.Add(this.superTabControl1);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "BeldaNex 二级代理";
            this.Load += new EventHandler(this.MainForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvProxyInfo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewX1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
