/*
 * Collects one proxy source's name, address and extraction rule in a modal dialog. The
 * parameterless constructor opens it for adding with the default rule filled in, the
 * three-argument one prefills it for editing, and SetForZhiMa presets a known source. OK succeeds
 * only when the fields pass its checks, then publishes the values in the public fields.
 */
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace BeldaNex
{
	/// <summary>
	/// Dialog for adding or editing one web source of proxies; after OK the values are in
	/// ProxyName, ProxyUrl and strRegex.
	/// </summary>
	public class AddProxyUrl : Form
	{
		/// <summary>
		/// Puts a dotted IPv4 address in group ip and the digits after a colon, space or full-width
		/// colon in group port, so an address followed by :8080 yields 8080 as port.
		/// </summary>
		private const string DefaultRegex = @"(?<ip>((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?))[: ：](?<port>\d+)";
		public string ProxyName = "";
		public string ProxyUrl = "";
		public string strRegex = "";
		private IContainer components = null;
		private ButtonX btnOK;
		private TextBoxX tbName;
		private TextBoxX tbUrl;
		private TextBoxX tbRegex;
		private LabelX labelName;
		private LabelX labelUrl;
		private LabelX labelRegex;
		public AddProxyUrl()
		{
			InitializeComponent();
			// Set after InitializeComponent, whose generic title would otherwise stay.
			this.Text = "添加代理网址";
		}
		public AddProxyUrl(string name, string url, string regex)
		{
			InitializeComponent();
			this.Text = "编辑代理网址";
			this.tbName.Text = name;
			this.tbUrl.Text = url;
			this.tbRegex.Text = regex;
		}
		/// <summary>
		/// Presets the name and rule of 芝麻代理; the address is the user's own extraction link.
		/// </summary>
		public void SetForZhiMa()
		{
			this.tbName.Text = "芝麻代理";
			this.tbUrl.Text = "";
			this.tbRegex.Text = DefaultRegex;
			this.ActiveControl = this.tbUrl;
		}
		private void btnOK_Click(object sender, EventArgs e)
		{
			if (this.tbName.Text.Trim() == "" || this.tbUrl.Text.Trim() == "" || this.tbRegex.Text.Trim() == "")
			{
				MessageBox.Show("请填写完整的名称，地址和提取规则");
				return;
			}
			// A substring test only: any rule whose text contains ip and port passes, as the
			// default rule's group names do.
			if (!this.tbRegex.Text.Contains("ip") || !this.tbRegex.Text.Contains("port"))
			{
				MessageBox.Show("当前提取规则中没有包含ip和端口信息，请检查");
				return;
			}
			this.ProxyName = this.tbName.Text.Trim();
			this.ProxyUrl = this.tbUrl.Text.Trim();
			// The rule is stored untrimmed, since spaces may belong to the pattern; setting
			// DialogResult closes the modally shown form.
			this.strRegex = this.tbRegex.Text;
			base.DialogResult = DialogResult.OK;
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			this.btnOK = new ButtonX();
			this.tbName = new TextBoxX();
			this.tbUrl = new TextBoxX();
			this.tbRegex = new TextBoxX();
			this.labelName = new LabelX();
			this.labelUrl = new LabelX();
			this.labelRegex = new LabelX();
			base.SuspendLayout();
			this.labelName.BackColor = Color.Transparent;
			this.labelName.BackgroundStyle.CornerType = eCornerType.Square;
			this.labelName.Location = new Point(12, 15);
			this.labelName.Name = "labelName";
			this.labelName.Size = new Size(60, 23);
			this.labelName.TabIndex = 0;
			this.labelName.Text = "名称";
			this.tbName.Border.Class = "TextBoxBorder";
			this.tbName.Border.CornerType = eCornerType.Square;
			this.tbName.Location = new Point(78, 15);
			this.tbName.Name = "tbName";
			this.tbName.PreventEnterBeep = true;
			this.tbName.Size = new Size(150, 21);
			this.tbName.TabIndex = 1;
			this.labelUrl.BackColor = Color.Transparent;
			this.labelUrl.BackgroundStyle.CornerType = eCornerType.Square;
			this.labelUrl.Location = new Point(12, 45);
			this.labelUrl.Name = "labelUrl";
			this.labelUrl.Size = new Size(60, 23);
			this.labelUrl.TabIndex = 0;
			this.labelUrl.Text = "地址";
			this.tbUrl.Border.Class = "TextBoxBorder";
			this.tbUrl.Border.CornerType = eCornerType.Square;
			this.tbUrl.Location = new Point(78, 45);
			this.tbUrl.Name = "tbUrl";
			this.tbUrl.PreventEnterBeep = true;
			this.tbUrl.Size = new Size(380, 21);
			this.tbUrl.TabIndex = 2;
			this.labelRegex.BackColor = Color.Transparent;
			this.labelRegex.BackgroundStyle.CornerType = eCornerType.Square;
			this.labelRegex.Location = new Point(12, 75);
			this.labelRegex.Name = "labelRegex";
			this.labelRegex.Size = new Size(60, 23);
			this.labelRegex.TabIndex = 0;
			this.labelRegex.Text = "提取规则";
			this.tbRegex.Border.Class = "TextBoxBorder";
			this.tbRegex.Border.CornerType = eCornerType.Square;
			this.tbRegex.Location = new Point(78, 75);
			this.tbRegex.Name = "tbRegex";
			this.tbRegex.PreventEnterBeep = true;
			this.tbRegex.Size = new Size(380, 21);
			this.tbRegex.TabIndex = 3;
			this.tbRegex.Text = DefaultRegex;
			this.btnOK.AccessibleRole = AccessibleRole.PushButton;
			this.btnOK.ColorTable = eButtonColor.BlueWithBackground;
			this.btnOK.Location = new Point(383, 107);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(75, 23);
			this.btnOK.Style = eDotNetBarStyle.Office2010;
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "确定";
			this.btnOK.Click += new EventHandler(this.btnOK_Click);
			base.AcceptButton = this.btnOK;
			base.AutoScaleDimensions = new SizeF(6f, 12f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(474, 142);
			base.Controls.Add(this.labelName);
			base.Controls.Add(this.tbName);
			base.Controls.Add(this.labelUrl);
			base.Controls.Add(this.tbUrl);
			base.Controls.Add(this.labelRegex);
			base.Controls.Add(this.tbRegex);
			base.Controls.Add(this.btnOK);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "AddProxyUrl";
			base.ShowIcon = false;
			this.Text = "添加/编辑代理网址";
			base.ResumeLayout(false);
		}
	}
}
