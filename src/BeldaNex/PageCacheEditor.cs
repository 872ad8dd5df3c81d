/*
 * A small dialog that edits one page-cache rule: a text the URL must contain, a text the content
 * must contain, and a cache time in minutes. The constructor takes the rule being edited and, in
 * edit mode, copies its values into the inputs. Clicking the button rebuilds pageCache from the
 * inputs and sets IsValid and ErrorMessage. It then raises SavePageCache, so subscribers read
 * those three members to decide what to do.
 */
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using DevComponents.Editors;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace BeldaNex
{
	public class PageCacheEditor : Form
	{
		public delegate void SavePageCacheHandler();
		public string ErrorMessage
		{
			get;
			set;
		}
		public bool IsValid
		{
			get;
			set;
		}
		public event PageCacheEditor.SavePageCacheHandler SavePageCache;
		/// <summary>
		/// Replaced by the constructor's argument, and replaced again on every button click.
		/// </summary>
		public ProxyModule.PageCache pageCache = new ProxyModule.PageCache("", "", 0);
		private IContainer components = null;
		private ButtonX btnCacheAddSave;
		private TextBoxX tbContentInclude;
		private TextBoxX tbSiteInclude;
		private IntegerInput numCacheTime;
		private LabelX labelX19;
		private LabelX labelX20;
		private LabelX labelX21;
		private LabelX labelX22;
		public PageCacheEditor(ProxyModule.PageCache cache, ProxyModule.ProxyAddEditType type)
		{
			InitializeComponent();
			this.pageCache = cache;
			// Only EDIT copies the rule into the inputs; ADD leaves them blank and only relabels
			// the form.
			if (type == ProxyModule.ProxyAddEditType.EDIT)
			{
				this.Text = "缓存编辑";
				this.btnCacheAddSave.Text = "保存";
				this.btnCacheAddSave.Tag = cache;
				this.tbSiteInclude.Text = cache.UrlMust;
				this.tbContentInclude.Text = cache.ContentMust;
				this.numCacheTime.Value = cache.CacheTime;
				return;
			}
			if (type == ProxyModule.ProxyAddEditType.ADD)
			{
				this.Text = "缓存添加";
				this.btnCacheAddSave.Text = "添加";
				this.btnCacheAddSave.Tag = cache;
			}
		}
		private bool ValidateInput()
		{
			// Built before the check, so pageCache holds whatever was typed even when IsValid ends
			// up false.
			this.pageCache = new ProxyModule.PageCache(this.tbSiteInclude.Text, this.tbContentInclude.Text, this.numCacheTime.Value);
			// Invalid when either text is empty after trimming or the time is 0; for example site
			// "a", content "  " and time 5 fails on the content.
			if (!(!(this.tbContentInclude.Text.Trim() == "") && !(this.tbSiteInclude.Text.Trim() == "")) || this.numCacheTime.Value == 0)
			{
				this.IsValid = false;
				this.ErrorMessage = "请填写完整的网址包含，内容包含和缓存时间";
			}
			else
			{
				this.IsValid = true;
				this.ErrorMessage = "";
			}
			return this.IsValid;
		}
		private void btnCacheAddSave_Click(object sender, EventArgs e)
		{
			// The return value is ignored and the event is raised whether or not the input passed;
			// subscribers must check IsValid themselves.
			this.ValidateInput();
			this.SavePageCache();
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
			this.btnCacheAddSave = new ButtonX();
			this.tbContentInclude = new TextBoxX();
			this.tbSiteInclude = new TextBoxX();
			this.numCacheTime = new IntegerInput();
			this.labelX19 = new LabelX();
			this.labelX20 = new LabelX();
			this.labelX21 = new LabelX();
			this.labelX22 = new LabelX();
			((ISupportInitialize)this.numCacheTime).BeginInit();
			base.SuspendLayout();
			this.btnCacheAddSave.AccessibleRole = AccessibleRole.PushButton;
			this.btnCacheAddSave.ColorTable = eButtonColor.BlueWithBackground;
			this.btnCacheAddSave.Location = new Point(336, 53);
			this.btnCacheAddSave.Name = "btnCacheAddSave";
			this.btnCacheAddSave.Size = new Size(90, 23);
			this.btnCacheAddSave.Style = eDotNetBarStyle.Office2010;
			this.btnCacheAddSave.TabIndex = 5;
			this.btnCacheAddSave.Text = "添加/保存";
			this.btnCacheAddSave.Click += new EventHandler(this.btnCacheAddSave_Click);
			this.tbContentInclude.Border.Class = "TextBoxBorder";
			this.tbContentInclude.Border.CornerType = eCornerType.Square;
			this.tbContentInclude.Location = new Point(112, 53);
			this.tbContentInclude.Name = "tbContentInclude";
			this.tbContentInclude.PreventEnterBeep = true;
			this.tbContentInclude.Size = new Size(179, 21);
			this.tbContentInclude.TabIndex = 4;
			this.tbSiteInclude.Border.Class = "TextBoxBorder";
			this.tbSiteInclude.Border.CornerType = eCornerType.Square;
			this.tbSiteInclude.Location = new Point(112, 21);
			this.tbSiteInclude.Name = "tbSiteInclude";
			this.tbSiteInclude.PreventEnterBeep = true;
			this.tbSiteInclude.Size = new Size(179, 21);
			this.tbSiteInclude.TabIndex = 4;
			this.numCacheTime.BackgroundStyle.Class = "DateTimeInputBackground";
			this.numCacheTime.BackgroundStyle.CornerType = eCornerType.Square;
			this.numCacheTime.ButtonFreeText.Shortcut = eShortcut.F2;
			this.numCacheTime.Location = new Point(380, 21);
			this.numCacheTime.Name = "numCacheTime";
			this.numCacheTime.ShowUpDown = true;
			this.numCacheTime.Size = new Size(63, 21);
			this.numCacheTime.TabIndex = 3;
			this.labelX19.BackColor = Color.Transparent;
			this.labelX19.BackgroundStyle.CornerType = eCornerType.Square;
			this.labelX19.Location = new Point(449, 22);
			this.labelX19.Name = "labelX19";
			this.labelX19.Size = new Size(47, 23);
			this.labelX19.TabIndex = 0;
			this.labelX19.Text = "分钟";
			this.labelX20.BackColor = Color.Transparent;
			this.labelX20.BackgroundStyle.CornerType = eCornerType.Square;
			this.labelX20.Location = new Point(315, 21);
			this.labelX20.Name = "labelX20";
			this.labelX20.Size = new Size(59, 23);
			this.labelX20.TabIndex = 0;
			this.labelX20.Text = "缓存时间";
			this.labelX21.BackColor = Color.Transparent;
			this.labelX21.BackgroundStyle.CornerType = eCornerType.Square;
			this.labelX21.Location = new Point(23, 53);
			this.labelX21.Name = "labelX21";
			this.labelX21.Size = new Size(83, 23);
			this.labelX21.TabIndex = 0;
			this.labelX21.Text = "内容必须包含";
			this.labelX22.BackColor = Color.Transparent;
			this.labelX22.BackgroundStyle.CornerType = eCornerType.Square;
			this.labelX22.Location = new Point(23, 21);
			this.labelX22.Name = "labelX22";
			this.labelX22.Size = new Size(115, 23);
			this.labelX22.TabIndex = 0;
			this.labelX22.Text = "网址必须包含";
			base.AutoScaleDimensions = new SizeF(6f, 12f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(493, 94);
			base.Controls.Add(this.btnCacheAddSave);
			base.Controls.Add(this.tbContentInclude);
			base.Controls.Add(this.tbSiteInclude);
			base.Controls.Add(this.labelX22);
			base.Controls.Add(this.numCacheTime);
			base.Controls.Add(this.labelX21);
			base.Controls.Add(this.labelX19);
			base.Controls.Add(this.labelX20);
			base.Name = "PageCacheEditor";
			base.ShowIcon = false;
			this.Text = "缓存添加/编辑";
			((ISupportInitialize)this.numCacheTime).EndInit();
			base.ResumeLayout(false);
		}
	}
}
