/*
 * Dialog for adding or editing one proxy (type, IP, port, user name, password, domain). The
 * constructor takes a ProxyModel and, in edit mode, copies its fields into the controls. Clicking
 * the button rebuilds proxyModel from the controls through Update, stores the outcome in IsValid
 * and ErrorMessage, then raises EventEnterClick. Subscribers are expected to read IsValid,
 * ErrorMessage, proxyModel and IsChanged from that handler.
 */
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using DevComponents.Editors;
using ProxyModule;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BeldaNex
{
    public class ProxyEditor : Form
    {
        /// <summary>
        /// Raised after each button click, whether or not validation passed.
        /// </summary>
        public event Action EventEnterClick;
        public ProxyModel proxyModel = new ProxyModel();

        public ProxyModel oldProxyModel = new ProxyModel();
        /// <summary>
        /// Compares field by field against the object given to the constructor; Update replaces
        /// proxyModel with a new instance, so after a click this reflects whether the user changed
        /// anything.
        /// </summary>
        public bool IsChanged => oldProxyModel.Type != proxyModel.Type || oldProxyModel.IP != proxyModel.IP || oldProxyModel.Port != proxyModel.Port || oldProxyModel.UserName != proxyModel.UserName || oldProxyModel.PassWord != proxyModel.PassWord || oldProxyModel.Domain != proxyModel.Domain;
        public string ErrorMessage { get; set; }


        public bool IsValid { get; set; }

        private System.ComponentModel.IContainer components = null;
        private StyleManager styleManager;
        private ButtonX btnAddOrSave;
        private TextBoxX tbDomain;
        private TextBoxX tbPassword;
        private TextBoxX tbUserName;
        private IntegerInput iiPort;
        private ComboItem comboItemHttp;
        private LabelX labelX13;
        private LabelX labelX14;
        private LabelX labelX15;
        private LabelX labelX16;
        private LabelX labelX17;
        private LabelX labelX18;
        private ComboItem comboItemSocks4;
        private ComboItem comboItemSocks5;
        private ComboBoxEx cbProxyType;
        private TextBoxX ipAddress;

        /// <summary>
        /// 窗体界面设置
        /// </summary>
        /// <param name="formType">窗体类型</param>
        public ProxyEditor(ProxyModel model, ProxyAddEditType formType)
        {
            InitializeComponent();
            proxyModel = model;
            oldProxyModel = model;
            if (formType == ProxyAddEditType.EDIT)
            {
                this.Text = "代理编辑";
                btnAddOrSave.Text = "保存";
                // The list is drop-down only, so setting Text selects the item whose text matches
                // the enum name.
                cbProxyType.Text = proxyModel.Type.ToString();
                ipAddress.Text = proxyModel.IP;
                iiPort.Text = proxyModel.Port.ToString();
                tbUserName.Text = proxyModel.UserName;
                tbPassword.Text = proxyModel.PassWord;
                tbDomain.Text = proxyModel.Domain;
            }
            else if (formType == ProxyAddEditType.ADD)
            {
                this.Text = "代理添加";
                btnAddOrSave.Text = "添加";
            }
        }

        private void BtnAddOrSave_Click(object sender, EventArgs e)
        {
            // Validation runs before the event so handlers see fresh IsValid and ErrorMessage
            // values.
            Update();
            EventEnterClick();
        }

        /// <summary>
        /// 更新当前配置信息，并检查控件是否填写完整
        /// </summary>
        /// <returns></returns>
        private new bool Update()
        {
            // The type cast assumes the enum's numeric values follow the item order HTTP, SOCKS4,
            // SOCKS5; an unselected list gives -1. Spaces are stripped from the IP before
            // checking.
            proxyModel = new ProxyModel()
            {
                Type = (ProxyModule.ProxyType)(cbProxyType.SelectedIndex),
                IP = ipAddress.Text.Replace(" ", ""),
                Port = iiPort.Value,
                UserName = tbUserName.Text,
                PassWord = tbPassword.Text,
                Domain = tbDomain.Text
            };
            // The IP is checked first, so an empty address reports the format error, not the
            // incomplete-fields message.
            if (!CheckIP(proxyModel.IP))
            {
                IsValid = false;
                ErrorMessage = "IP格式错误！";
                return false;
            }
            else if (cbProxyType.SelectedIndex == -1 || ipAddress.Text.Trim() == "" || iiPort.Value == 0)
            {
                IsValid = false;
                ErrorMessage = "请填写完整的类型，地址和端口";
            }
            else
            {
                IsValid = true;
                ErrorMessage = "";
            }
            return IsValid;
        }

        /// <summary>
        /// IP地址合法性判断
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        private bool CheckIP(string ip)
        {
            try
            {
                var ls = ip.Split('.').Select(t => int.Parse(t)).ToArray();

                // 是否是4段
                if (ls.Length != 4)
                    return false;

                // ip范围是0-255
                foreach (var one in ls)
                {
                    // Negative parts such as "-1" parse successfully and are rejected here.
                    if (one < 0 || one > 255)
                        return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: two rows of labelled inputs with the action button bottom right.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.styleManager = new StyleManager(this.components);
            this.btnAddOrSave = new ButtonX();
            this.tbDomain = new TextBoxX();
            this.tbPassword = new TextBoxX();
            this.tbUserName = new TextBoxX();
            this.iiPort = new IntegerInput();
            this.cbProxyType = new ComboBoxEx();
            this.comboItemHttp = new ComboItem();
            this.comboItemSocks4 = new ComboItem();
            this.comboItemSocks5 = new ComboItem();
            this.labelX13 = new LabelX();
            this.labelX14 = new LabelX();
            this.labelX15 = new LabelX();
            this.labelX16 = new LabelX();
            this.labelX17 = new LabelX();
            this.labelX18 = new LabelX();
            this.ipAddress = new TextBoxX();
            ((System.ComponentModel.ISupportInitialize)(this.iiPort)).BeginInit();
            this.SuspendLayout();
            // 
            // styleManager
            // 
            this.styleManager.ManagerStyle = eStyle.Office2010Blue;
            this.styleManager.MetroColorParameters = new DevComponents.DotNetBar.Metro.ColorTables.MetroColorGeneratorParameters(System.Drawing.Color.White, System.Drawing.Color.FromArgb(43, 87, 154));
            // 
            // btnAddOrSave
            // 
            this.btnAddOrSave.AccessibleRole = AccessibleRole.PushButton;
            this.btnAddOrSave.ColorTable = eButtonColor.OrangeWithBackground;
            this.btnAddOrSave.Location = new System.Drawing.Point(353, 91);
            this.btnAddOrSave.Name = "btnAddOrSave";
            this.btnAddOrSave.Size = new System.Drawing.Size(75, 23);
            this.btnAddOrSave.Style = eDotNetBarStyle.StyleManagerControlled;
            this.btnAddOrSave.TabIndex = 7;
            this.btnAddOrSave.Text = "添加/保存";
            this.btnAddOrSave.Click += new EventHandler(this.BtnAddOrSave_Click);
            // 
            // tbDomain
            // 
            this.tbDomain.Border.Class = "TextBoxBorder";
            this.tbDomain.Border.CornerType = eCornerType.Square;
            this.tbDomain.Location = new System.Drawing.Point(351, 49);
            this.tbDomain.Name = "tbDomain";
            this.tbDomain.PreventEnterBeep = true;
            this.tbDomain.Size = new System.Drawing.Size(80, 21);
            this.tbDomain.TabIndex = 6;
            // 
            // tbPassword
            // 
            this.tbPassword.Border.Class = "TextBoxBorder";
            this.tbPassword.Border.CornerType = eCornerType.Square;
            this.tbPassword.Location = new System.Drawing.Point(189, 50);
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.PreventEnterBeep = true;
            this.tbPassword.Size = new System.Drawing.Size(124, 21);
            this.tbPassword.TabIndex = 5;
            // 
            // tbUserName
            // 
            this.tbUserName.Border.Class = "TextBoxBorder";
            this.tbUserName.Border.CornerType = eCornerType.Square;
            this.tbUserName.Location = new System.Drawing.Point(60, 51);
            this.tbUserName.Name = "tbUserName";
            this.tbUserName.PreventEnterBeep = true;
            this.tbUserName.Size = new System.Drawing.Size(85, 21);
            this.tbUserName.TabIndex = 4;
            // 
            // iiPort
            // 
            this.iiPort.BackgroundStyle.Class = "DateTimeInputBackground";
            this.iiPort.BackgroundStyle.CornerType = eCornerType.Square;
            this.iiPort.ButtonFreeText.Shortcut = eShortcut.F2;
            this.iiPort.Location = new System.Drawing.Point(351, 22);
            this.iiPort.Name = "iiPort";
            this.iiPort.ShowUpDown = true;
            this.iiPort.Size = new System.Drawing.Size(80, 21);
            this.iiPort.TabIndex = 3;
            // 
            // cbProxyType
            // 
            this.cbProxyType.DisplayMember = "Text";
            this.cbProxyType.DrawMode = DrawMode.OwnerDrawFixed;
            this.cbProxyType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbProxyType.FormattingEnabled = true;
            this.cbProxyType.ItemHeight = 15;
            this.cbProxyType.Items.AddRange(new object[] {
            this.comboItemHttp,
            this.comboItemSocks4,
            this.comboItemSocks5});
            this.cbProxyType.Location = new System.Drawing.Point(60, 22);
            this.cbProxyType.Name = "cbProxyType";
            this.cbProxyType.Size = new System.Drawing.Size(85, 21);
            this.cbProxyType.Style = eDotNetBarStyle.StyleManagerControlled;
            this.cbProxyType.TabIndex = 1;
            // 
            // comboItemHttp
            // 
            this.comboItemHttp.Text = "HTTP";
            // 
            // comboItemSocks4
            // 
            this.comboItemSocks4.Text = "SOCKS4";
            // 
            // comboItemSocks5
            // 
            this.comboItemSocks5.Text = "SOCKS5";
            // 
            // labelX13
            // 
            this.labelX13.BackColor = System.Drawing.Color.Transparent;
            this.labelX13.BackgroundStyle.CornerType = eCornerType.Square;
            this.labelX13.Location = new System.Drawing.Point(319, 49);
            this.labelX13.Name = "labelX13";
            this.labelX13.Size = new System.Drawing.Size(48, 23);
            this.labelX13.TabIndex = 0;
            this.labelX13.Text = "域";
            // 
            // labelX14
            // 
            this.labelX14.BackColor = System.Drawing.Color.Transparent;
            this.labelX14.BackgroundStyle.CornerType = eCornerType.Square;
            this.labelX14.Location = new System.Drawing.Point(319, 23);
            this.labelX14.Name = "labelX14";
            this.labelX14.Size = new System.Drawing.Size(41, 23);
            this.labelX14.TabIndex = 0;
            this.labelX14.Text = "端口";
            // 
            // labelX15
            // 
            this.labelX15.BackColor = System.Drawing.Color.Transparent;
            this.labelX15.BackgroundStyle.CornerType = eCornerType.Square;
            this.labelX15.Location = new System.Drawing.Point(156, 50);
            this.labelX15.Name = "labelX15";
            this.labelX15.Size = new System.Drawing.Size(48, 23);
            this.labelX15.TabIndex = 0;
            this.labelX15.Text = "密码";
            // 
            // labelX16
            // 
            this.labelX16.BackColor = System.Drawing.Color.Transparent;
            this.labelX16.BackgroundStyle.CornerType = eCornerType.Square;
            this.labelX16.Location = new System.Drawing.Point(155, 21);
            this.labelX16.Name = "labelX16";
            this.labelX16.Size = new System.Drawing.Size(34, 23);
            this.labelX16.TabIndex = 0;
            this.labelX16.Text = "地址";
            // 
            // labelX17
            // 
            this.labelX17.BackColor = System.Drawing.Color.Transparent;
            this.labelX17.BackgroundStyle.CornerType = eCornerType.Square;
            this.labelX17.Location = new System.Drawing.Point(20, 51);
            this.labelX17.Name = "labelX17";
            this.labelX17.Size = new System.Drawing.Size(48, 23);
            this.labelX17.TabIndex = 0;
            this.labelX17.Text = "用户名";
            // 
            // labelX18
            // 
            this.labelX18.BackColor = System.Drawing.Color.Transparent;
            this.labelX18.BackgroundStyle.CornerType = eCornerType.Square;
            this.labelX18.Location = new System.Drawing.Point(20, 22);
            this.labelX18.Name = "labelX18";
            this.labelX18.Size = new System.Drawing.Size(34, 23);
            this.labelX18.TabIndex = 0;
            this.labelX18.Text = "类型";
            // 
            // ipAddress
            // 
            this.ipAddress.Border.Class = "TextBoxBorder";
            this.ipAddress.Border.CornerType = eCornerType.Square;
            this.ipAddress.Location = new System.Drawing.Point(189, 23);
            this.ipAddress.Name = "ipAddress";
            this.ipAddress.PreventEnterBeep = true;
            this.ipAddress.Size = new System.Drawing.Size(124, 21);
            this.ipAddress.TabIndex = 8;
            // 
            // ProxyEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(444, 124);
            this.Controls.Add(this.ipAddress);
            this.Controls.Add(this.btnAddOrSave);
            this.Controls.Add(this.tbDomain);
            this.Controls.Add(this.labelX16);
            this.Controls.Add(this.tbPassword);
            this.Controls.Add(this.labelX18);
            this.Controls.Add(this.tbUserName);
            this.Controls.Add(this.labelX17);
            this.Controls.Add(this.iiPort);
            this.Controls.Add(this.labelX15);
            this.Controls.Add(this.labelX14);
            this.Controls.Add(this.cbProxyType);
            this.Controls.Add(this.labelX13);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProxyEditor";
            this.ShowIcon = false;
            this.Text = "代理添加/编辑";
            ((System.ComponentModel.ISupportInitialize)(this.iiPort)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
