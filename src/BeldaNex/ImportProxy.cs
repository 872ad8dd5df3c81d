/*
 * Keeps a list of web pages that publish proxy addresses, each with its own extraction regex, and
 * turns either those pages or a local text file into ProxyModule.ProxyModel entries in the public
 * Proxys field. The constructor fills the three-column grid (name, address, regex) from
 * CONFIG.SampleProxySite entries joined by "#||#". ImportProxy_FormClosing writes the grid back in
 * the same format and saves CONFIG along with the auto-refresh settings. Web import fetches pages
 * on a background thread and returns to the UI thread through Invoke, while file import runs on
 * the UI thread. Both paths parse text through the static GetProxys and end by setting
 * DialogResult to OK, which closes the form when it is shown as a dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Collections.Concurrent;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using Fiddler;
namespace BeldaNex
{
    /// <summary>
    /// 从文件中导入代理IP
    /// </summary>
    public class ImportProxy : Form
    {
        /// <summary>
        /// Reads the checkbox live, so the value follows the current UI state; CONFIG is only
        /// updated when the form closes.
        /// </summary>
        public bool AutoRefresh
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.cbAutoRefresh.Checked;
            }
        }
        /// <summary>
        /// Whole minutes, going by the label beside the input; InitializeComponent limits the input
        /// to 1 through 300.
        /// </summary>
        public int RefreshInterval
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.numInterval.Value;
            }
        }
        private IContainer components = null;
        private StyleManager styleManager1;
        private GroupPanel groupProxySet;
        private GroupPanel groupPanel1;
        private DevComponents.DotNetBar.ButtonX btnImportFromWeb;
        private DevComponents.DotNetBar.ButtonX btnAddUrl;
        private DevComponents.DotNetBar.ButtonX btnImportFromFile;
        private PictureBox pictureBox1;
        private DevComponents.DotNetBar.LabelX labelX2;
        private DevComponents.DotNetBar.Controls.TextBoxX tbProxyRegex;
        private DevComponents.DotNetBar.ButtonX btnDel;
        private DevComponents.DotNetBar.Controls.DataGridViewX dgvProxyUrls;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewTextBoxColumn Column2;
        private DataGridViewTextBoxColumn Column3;
        private DevComponents.Editors.IntegerInput numInterval;
        private DevComponents.DotNetBar.LabelX labelX3;
        private CheckBox cbAutoRefresh;
        private DevComponents.DotNetBar.LabelX lblInterval;
        private DevComponents.DotNetBar.ButtonX btnZhima;
        /// <summary>
        /// Web import clears and refills this same list from a worker thread, while file import
        /// replaces it with a new list.
        /// </summary>
        public List<ProxyModule.ProxyModel> Proxys = new List<ProxyModule.ProxyModel>();
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ImportProxy()
        {
            this.InitializeComponent();
            this.dgvProxyUrls.BackgroundColor = System.Drawing.Color.White;
            // Counter appended to the placeholder name of URL-only entries, so they become 未命名0,
            // 未命名1 and so on in order.
            int unnamed = 0;
            foreach (string current in CONFIG.SampleProxySite)
            {
                // Entries are stored as name#||#url#||#regex. RemoveEmptyEntries drops empty
                // fields, so the remaining parts shift left: "a#||##||#r" yields two parts and is
                // read as name a with URL r. Entries that split into zero parts or more than three
                // parts are skipped.
                string[] parts = current.Split(new string[]
                {
                    "#||#"
                }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 3)
                {
                    DataGridViewRow dataGridViewRow = new DataGridViewRow();
                    dataGridViewRow.Cells.Add(new DataGridViewTextBoxCell
                    {
                        Value = parts[0]
                    });
                    dataGridViewRow.Cells.Add(new DataGridViewTextBoxCell
                    {
                        Value = parts[1]
                    });
                    dataGridViewRow.Cells.Add(new DataGridViewTextBoxCell
                    {
                        Value = parts[2]
                    });
                    this.dgvProxyUrls.Rows.Add(dataGridViewRow);
                }
                else if (parts.Length == 2)
                {
                    DataGridViewRow dataGridViewRow = new DataGridViewRow();
                    dataGridViewRow.Cells.Add(new DataGridViewTextBoxCell
                    {
                        Value = parts[0]
                    });
                    dataGridViewRow.Cells.Add(new DataGridViewTextBoxCell
                    {
                        Value = parts[1]
                    });
                    dataGridViewRow.Cells.Add(new DataGridViewTextBoxCell
                    {
                        Value = @"(?<ip>((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?))[: ：](?<port>\d+)"
                    });
                    this.dgvProxyUrls.Rows.Add(dataGridViewRow);
                }
                else if (parts.Length == 1)
                {
                    // A bare URL gets a numbered placeholder name plus the default pattern.
                    DataGridViewRow dataGridViewRow = new DataGridViewRow();
                    dataGridViewRow.Cells.Add(new DataGridViewTextBoxCell
                    {
                        Value = "未命名" + unnamed.ToString()
                    });
                    dataGridViewRow.Cells.Add(new DataGridViewTextBoxCell
                    {
                        Value = parts[0]
                    });
                    dataGridViewRow.Cells.Add(new DataGridViewTextBoxCell
                    {
                        Value = @"(?<ip>((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?))[: ：](?<port>\d+)"
                    });
                    this.dgvProxyUrls.Rows.Add(dataGridViewRow);
                    unnamed++;
                }
            }
            this.cbAutoRefresh.Checked = CONFIG.AutoRefresh;
            // If CONFIG.AutoRefresh is false, the checkbox keeps its unchecked value and
            // CheckedChanged does not fire, so without this line the input would stay enabled.
            this.numInterval.Enabled = this.cbAutoRefresh.Checked;
            this.numInterval.Value = CONFIG.RefreshInterval;
        }
        /// <summary>
        /// Adds a row from the AddProxyUrl dialog's three values. Nothing is added on cancel, and
        /// the dialog is disposed either way.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnAddUrl_Click(object sender, EventArgs e)
        {
            AddProxyUrl addProxyUrl = new AddProxyUrl();
            addProxyUrl.StartPosition = FormStartPosition.CenterParent;
            if (addProxyUrl.ShowDialog(this) == DialogResult.OK)
            {
                DataGridViewRow dataGridViewRow = new DataGridViewRow();
                dataGridViewRow.Cells.Add(new DataGridViewTextBoxCell
                {
                    Value = addProxyUrl.ProxyName
                });
                dataGridViewRow.Cells.Add(new DataGridViewTextBoxCell
                {
                    Value = addProxyUrl.ProxyUrl
                });
                dataGridViewRow.Cells.Add(new DataGridViewTextBoxCell
                {
                    Value = addProxyUrl.strRegex
                });
                this.dgvProxyUrls.Rows.Add(dataGridViewRow);
            }
            addProxyUrl.Dispose();
        }
        /// <summary>
        /// Removes the row holding the current cell, with no confirmation; CONFIG sees the removal
        /// only when the form closes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnDel_Click(object sender, EventArgs e)
        {
            if (this.dgvProxyUrls.CurrentRow != null)
            {
                this.dgvProxyUrls.Rows.Remove(this.dgvProxyUrls.CurrentRow);
            }
        }
        /// <summary>
        /// Handler of the 导入 button. It gathers the URL and regex of selected rows, fetches and
        /// parses each page off the UI thread, merges the results into Proxys and then sets
        /// DialogResult to OK.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnImport_Click(object sender, EventArgs e)
        {
            // The spinner stays visible and both import buttons stay disabled until the Invoke
            // callback runs, so a second import cannot start while the worker is busy.
            this.pictureBox1.Visible = true;
            this.btnImportFromWeb.Enabled = false;
            this.btnImportFromFile.Enabled = false;
            // Keyed by URL, so a page listed twice is fetched once; the value is that row's regex.
            Dictionary<string, string> proxyUrls = new Dictionary<string, string>();
            int count = this.dgvProxyUrls.Rows.Count;
            for (int i = 0; i < count; i++)
            {
                DataGridViewRow dataGridViewRow = this.dgvProxyUrls.Rows[i];
                // Only rows whose address starts with http, in any case, are taken, and
                // MultiSelect is off, so at most one row qualifies. With no row selected, the
                // worker runs an empty loop and the dialog still closes with OK.
                if (this.dgvProxyUrls.Rows[i].Selected && this.dgvProxyUrls.Rows[i].Cells[1].Value.ToString().StartsWith("http", StringComparison.OrdinalIgnoreCase) && !proxyUrls.ContainsKey(this.dgvProxyUrls.Rows[i].Cells[1].Value.ToString()))
                {
                    proxyUrls.Add(this.dgvProxyUrls.Rows[i].Cells[1].Value.ToString(), this.dgvProxyUrls.Rows[i].Cells[2].Value.ToString());
                }
            }
            // Cleared before the thread starts, so earlier results held by this form are dropped.
            this.Proxys.Clear();
            new Thread(delegate ()
            {
                foreach (KeyValuePair<string, string> current in proxyUrls)
                {
                    Lv.Http.HttpProc httpProc = new Lv.Http.HttpProc(current.Key);
                    // Redirects are followed, so a list page that forwards to another address
                    // still yields HTML.
                    httpProc.AllowAutoRedirect = true;
                    httpProc.Proc();
                    // An empty response skips that URL without any message.
                    if (!string.IsNullOrEmpty(httpProc.ResHtml))
                    {
                        foreach (ProxyModule.ProxyModel proxy in ImportProxy.GetProxys(httpProc.ResHtml, current.Value))
                        {
                            // Entries stay unique by type, IP, port, user name and password across
                            // all pages. Domain is not part of the key, so the first entry with a
                            // given key keeps its domain.
                            ProxyModule.ProxyModel proxyModel = this.Proxys.Find((ProxyModule.ProxyModel existing) => existing.Type == proxy.Type && existing.IP == proxy.IP && existing.Port == proxy.Port && existing.UserName == proxy.UserName && existing.PassWord == proxy.PassWord);
                            if (proxyModel == null)
                            {
                                this.Proxys.Add(proxy);
                            }
                        }
                    }
                }
                try
                {
                    // Invoke runs the callback on the UI thread and waits for it to finish.
                    base.Invoke(new MethodInvoker(delegate
                    {
                        this.pictureBox1.Visible = false;
                        this.btnImportFromWeb.Enabled = true;
                        this.btnImportFromFile.Enabled = true;
                        base.DialogResult = DialogResult.OK;
                    }));
                }
                catch (InvalidOperationException)
                {
                    // The dialog was closed while the pages were fetched: nothing is left to update.
                }
            }).Start();
        }
        /// <summary>
        /// Runs strRegex over strText and builds one ProxyModel per match. The named groups ip and
        /// port are read, and type, user, pwd and domain are optional: a group the pattern lacks
        /// yields an empty string. On a bad pattern it returns an empty list. On any other
        /// exception it shows the error in a message box and returns the entries collected so far.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ProxyModule.ProxyModel> GetProxys(string strText, string strRegex)
        {
            List<ProxyModule.ProxyModel> list = new List<ProxyModule.ProxyModel>();
            try
            {
                Regex regex;
                try
                {
                    // The pattern is rebuilt and compiled on every call; IgnoreCase lets type text
                    // such as "socks5" match an upper-case alternative.
                    regex = new Regex(strRegex, RegexOptions.IgnoreCase | RegexOptions.Compiled);
                }
                catch (ArgumentException ex)
                {
                    MessageBox.Show(ex.Message, "错误");
                    return list;
                }
                MatchCollection matchCollection = regex.Matches(strText);
                for (int i = 0; i < matchCollection.Count; i++)
                {
                    ProxyModule.ProxyModel pm = new ProxyModule.ProxyModel();
                    string ip = matchCollection[i].Groups["ip"].Value;
                    string port = matchCollection[i].Groups["port"].Value;
                    string user = matchCollection[i].Groups["user"].Value;
                    string pwd = matchCollection[i].Groups["pwd"].Value;
                    string domain = matchCollection[i].Groups["domain"].Value;
                    pm.isLVProxy = ProxyModule.ProxyFrom.api;
                    pm.Type = ProxyModule.ProxyType.HTTP;
                    // The type text is upper-cased before parsing, so lower-case input such as
                    // "http" still matches the HTTP member.
                    Enum.TryParse<ProxyModule.ProxyType>(matchCollection[i].Groups["type"].Value.ToUpper(), out pm.Type);
                    pm.IP = ip.Trim();
                    // Matches whose port text fails the integer check are dropped before int.Parse
                    // runs.
                    if (!Lv.CheckInput.IsInt(port))
                    {
                        continue;
                    }
                    pm.Port = int.Parse(port);
                    pm.UserName = user.Trim();
                    pm.PassWord = pwd.Trim();
                    pm.Domain = domain.Trim();
                    // Same key as in btnImport_Click, so duplicates inside one text collapse to
                    // the first match.
                    ProxyModule.ProxyModel proxyModel = list.Find((ProxyModule.ProxyModel existing) => pm.Type == existing.Type && pm.IP == existing.IP && pm.Port == existing.Port && pm.UserName == existing.UserName && pm.PassWord == existing.PassWord);
                    if (proxyModel == null)
                    {
                        list.Add(pm);
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "错误");
                return list;
            }
        }
        /// <summary>
        /// Handler of the 浏览 button. It checks the regex text, lets the user pick a file and parses
        /// the whole file with GetProxys on the UI thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnImportFromFile_Click(object sender, EventArgs e)
        {
            // A plain substring test: any pattern text containing "ip" and "port" passes, whether
            // or not they are group names.
            if (!this.tbProxyRegex.Text.Contains("ip") || !this.tbProxyRegex.Text.Contains("port"))
            {
                MessageBox.Show("当前提取规则中没有包含ip和端口信息，请检查");
                return;
            }
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // The whole file is read into memory with Encoding.Default before matching.
                string strText = File.ReadAllText(openFileDialog.FileName, Encoding.Default);
                // Replaces the list object instead of clearing it; DialogResult OK is set even
                // when nothing matched.
                this.Proxys = ImportProxy.GetProxys(strText, this.tbProxyRegex.Text);
                base.DialogResult = DialogResult.OK;
            }
        }
        /// <summary>
        /// Rebuilds CONFIG.SampleProxySite from every grid row, drops exact duplicates, stores the
        /// refresh settings and saves. It runs on every close, including after an import, so rows
        /// loaded in one-part or two-part form are written back with all three parts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ImportProxy_FormClosing(object sender, FormClosingEventArgs e)
        {
            CONFIG.SampleProxySite.Clear();
            int count = this.dgvProxyUrls.Rows.Count;
            for (int i = 0; i < count; i++)
            {
                // Every cell is read with ToString. Rows in this form are created only by the
                // constructor and the two add handlers, each with three cells, and the grid does
                // not let users add rows.
                string item = this.dgvProxyUrls.Rows[i].Cells[0].Value.ToString() + "#||#" + this.dgvProxyUrls.Rows[i].Cells[1].Value.ToString() + "#||#" + this.dgvProxyUrls.Rows[i].Cells[2].Value.ToString();
                if (!CONFIG.SampleProxySite.Contains(item))
                {
                    CONFIG.SampleProxySite.Add(item);
                }
            }
            CONFIG.AutoRefresh = this.cbAutoRefresh.Checked;
            CONFIG.RefreshInterval = this.numInterval.Value;
            CONFIG.Save();
        }
        /// <summary>
        /// Keeps the interval input usable only while auto-refresh is on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cbAutoRefresh_CheckedChanged(object sender, EventArgs e)
        {
            this.numInterval.Enabled = this.cbAutoRefresh.Checked;
        }
        /// <summary>
        /// Edits a row in place through AddProxyUrl, prefilled with the row's three cells. The
        /// handler does not consult e, so it edits the first selected row, and with full-row
        /// selection that is normally the clicked row.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void dgvProxyUrls_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (this.dgvProxyUrls.SelectedRows.Count <= 0)
            {
                return;
            }
            DataGridViewRow dataGridViewRow = this.dgvProxyUrls.SelectedRows[0];
            AddProxyUrl addProxyUrl = new AddProxyUrl(dataGridViewRow.Cells[0].Value.ToString(), dataGridViewRow.Cells[1].Value.ToString(), dataGridViewRow.Cells[2].Value.ToString());
            addProxyUrl.StartPosition = FormStartPosition.CenterParent;
            if (addProxyUrl.ShowDialog(this) == DialogResult.OK)
            {
                dataGridViewRow.Cells[0].Value = addProxyUrl.ProxyName;
                dataGridViewRow.Cells[1].Value = addProxyUrl.ProxyUrl;
                dataGridViewRow.Cells[2].Value = addProxyUrl.strRegex;
            }
            addProxyUrl.Dispose();
        }
        /// <summary>
        /// Same as btnAddUrl_Click, except that SetForZhiMa is called on the dialog before it is
        /// shown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnZhima_Click(object sender, EventArgs e)
        {
            AddProxyUrl addProxyUrl = new AddProxyUrl();
            addProxyUrl.SetForZhiMa();
            addProxyUrl.StartPosition = FormStartPosition.CenterParent;
            if (addProxyUrl.ShowDialog(this) == DialogResult.OK)
            {
                DataGridViewRow dataGridViewRow = new DataGridViewRow();
                dataGridViewRow.Cells.Add(new DataGridViewTextBoxCell
                {
                    Value = addProxyUrl.ProxyName
                });
                dataGridViewRow.Cells.Add(new DataGridViewTextBoxCell
                {
                    Value = addProxyUrl.ProxyUrl
                });
                dataGridViewRow.Cells.Add(new DataGridViewTextBoxCell
                {
                    Value = addProxyUrl.strRegex
                });
                this.dgvProxyUrls.Rows.Add(dataGridViewRow);
            }
            addProxyUrl.Dispose();
        }
        /// <summary>
        /// Disposes the components container created in InitializeComponent, then lets the base
        /// form dispose itself and its controls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            this.components = new Container();
            DataGridViewCellStyle dataGridViewCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ImportProxy));
            this.styleManager1 = new StyleManager(this.components);
            this.groupProxySet = new GroupPanel();
            this.numInterval = new DevComponents.Editors.IntegerInput();
            this.labelX3 = new DevComponents.DotNetBar.LabelX();
            this.cbAutoRefresh = new CheckBox();
            this.lblInterval = new DevComponents.DotNetBar.LabelX();
            this.dgvProxyUrls = new DevComponents.DotNetBar.Controls.DataGridViewX();
            this.Column1 = new DataGridViewTextBoxColumn();
            this.Column2 = new DataGridViewTextBoxColumn();
            this.Column3 = new DataGridViewTextBoxColumn();
            this.pictureBox1 = new PictureBox();
            this.btnImportFromWeb = new DevComponents.DotNetBar.ButtonX();
            this.btnZhima = new DevComponents.DotNetBar.ButtonX();
            this.btnAddUrl = new DevComponents.DotNetBar.ButtonX();
            this.btnDel = new DevComponents.DotNetBar.ButtonX();
            this.groupPanel1 = new GroupPanel();
            this.tbProxyRegex = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.labelX2 = new DevComponents.DotNetBar.LabelX();
            this.btnImportFromFile = new DevComponents.DotNetBar.ButtonX();
            this.groupProxySet.SuspendLayout();
            ((ISupportInitialize)this.numInterval).BeginInit();
            ((ISupportInitialize)this.dgvProxyUrls).BeginInit();
            ((ISupportInitialize)this.pictureBox1).BeginInit();
            this.groupPanel1.SuspendLayout();
            base.SuspendLayout();
            this.styleManager1.ManagerStyle = eStyle.Metro;
            this.styleManager1.MetroColorParameters = new DevComponents.DotNetBar.Metro.ColorTables.MetroColorGeneratorParameters(System.Drawing.Color.White, System.Drawing.Color.FromArgb(43, 87, 154));
            this.groupProxySet.BackColor = System.Drawing.Color.Transparent;
            this.groupProxySet.ColorSchemeStyle = eDotNetBarStyle.Office2007;
            this.groupProxySet.Controls.Add(this.btnZhima);
            this.groupProxySet.Controls.Add(this.numInterval);
            this.groupProxySet.Controls.Add(this.labelX3);
            this.groupProxySet.Controls.Add(this.cbAutoRefresh);
            this.groupProxySet.Controls.Add(this.lblInterval);
            this.groupProxySet.Controls.Add(this.dgvProxyUrls);
            this.groupProxySet.Controls.Add(this.pictureBox1);
            this.groupProxySet.Controls.Add(this.btnImportFromWeb);
            this.groupProxySet.Controls.Add(this.btnAddUrl);
            this.groupProxySet.Controls.Add(this.btnDel);
            this.groupProxySet.DisabledBackColor = System.Drawing.Color.Empty;
            this.groupProxySet.DrawTitleBox = false;
            this.groupProxySet.Location = new System.Drawing.Point(8, 8);
            this.groupProxySet.Name = "groupProxySet";
            this.groupProxySet.Size = new System.Drawing.Size(516, 237);
            this.groupProxySet.Style.BackColor2SchemePart = eColorSchemePart.PanelBackground2;
            this.groupProxySet.Style.BackColorGradientAngle = 90;
            this.groupProxySet.Style.BackColorSchemePart = eColorSchemePart.PanelBackground;
            this.groupProxySet.Style.BorderBottom = eStyleBorderType.Solid;
            this.groupProxySet.Style.BorderBottomWidth = 1;
            this.groupProxySet.Style.BorderColorSchemePart = eColorSchemePart.PanelBorder;
            this.groupProxySet.Style.BorderLeft = eStyleBorderType.Solid;
            this.groupProxySet.Style.BorderLeftWidth = 1;
            this.groupProxySet.Style.BorderRight = eStyleBorderType.Solid;
            this.groupProxySet.Style.BorderRightWidth = 1;
            this.groupProxySet.Style.BorderTop = eStyleBorderType.Solid;
            this.groupProxySet.Style.BorderTopWidth = 1;
            this.groupProxySet.Style.CornerDiameter = 4;
            this.groupProxySet.Style.CornerType = eCornerType.Rounded;
            this.groupProxySet.Style.TextColorSchemePart = eColorSchemePart.PanelText;
            this.groupProxySet.Style.TextLineAlignment = eStyleTextAlignment.Near;
            this.groupProxySet.StyleMouseDown.CornerType = eCornerType.Square;
            this.groupProxySet.StyleMouseOver.CornerType = eCornerType.Square;
            this.groupProxySet.TabIndex = 3;
            this.groupProxySet.Text = "网页代理列表地址";
            this.numInterval.BackgroundStyle.Class = "DateTimeInputBackground";
            this.numInterval.BackgroundStyle.CornerType = eCornerType.Square;
            this.numInterval.ButtonFreeText.Shortcut = eShortcut.F2;
            this.numInterval.Location = new System.Drawing.Point(201, 176);
            this.numInterval.MaxValue = 300;
            this.numInterval.MinValue = 1;
            this.numInterval.Name = "numInterval";
            this.numInterval.ShowUpDown = true;
            this.numInterval.Size = new System.Drawing.Size(50, 21);
            this.numInterval.TabIndex = 51;
            this.numInterval.Value = 1;
            this.labelX3.BackColor = System.Drawing.Color.Transparent;
            this.labelX3.BackgroundStyle.CornerType = eCornerType.Square;
            this.labelX3.Location = new System.Drawing.Point(260, 176);
            this.labelX3.Name = "labelX3";
            this.labelX3.Size = new System.Drawing.Size(43, 23);
            this.labelX3.TabIndex = 50;
            this.labelX3.Text = "分钟";
            this.cbAutoRefresh.AutoSize = true;
            this.cbAutoRefresh.Location = new System.Drawing.Point(10, 178);
            this.cbAutoRefresh.Name = "cbAutoRefresh";
            this.cbAutoRefresh.Size = new System.Drawing.Size(96, 16);
            this.cbAutoRefresh.TabIndex = 49;
            this.cbAutoRefresh.Text = "开启定时刷新";
            this.cbAutoRefresh.UseVisualStyleBackColor = true;
            this.cbAutoRefresh.CheckedChanged += new EventHandler(this.cbAutoRefresh_CheckedChanged);
            this.lblInterval.BackColor = System.Drawing.Color.Transparent;
            this.lblInterval.BackgroundStyle.CornerType = eCornerType.Square;
            this.lblInterval.Location = new System.Drawing.Point(123, 177);
            this.lblInterval.Name = "lblInterval";
            this.lblInterval.Size = new System.Drawing.Size(78, 21);
            this.lblInterval.TabIndex = 48;
            this.lblInterval.Text = "刷新间隔：";
            this.dgvProxyUrls.AllowUserToAddRows = false;
            this.dgvProxyUrls.AllowUserToDeleteRows = false;
            dataGridViewCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle.Font = new System.Drawing.Font("宋体", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            dataGridViewCellStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle.WrapMode = DataGridViewTriState.True;
            this.dgvProxyUrls.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle;
            this.dgvProxyUrls.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvProxyUrls.Columns.AddRange(new DataGridViewColumn[]
            {
                this.Column1,
                this.Column2,
                this.Column3
            });
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("宋体", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.FromArgb(30, 57, 91);
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
            this.dgvProxyUrls.DefaultCellStyle = dataGridViewCellStyle2;
            this.dgvProxyUrls.EnableHeadersVisualStyles = false;
            this.dgvProxyUrls.GridColor = System.Drawing.Color.FromArgb(170, 170, 170);
            this.dgvProxyUrls.HighlightSelectedColumnHeaders = false;
            this.dgvProxyUrls.Location = new System.Drawing.Point(9, 3);
            this.dgvProxyUrls.MultiSelect = false;
            this.dgvProxyUrls.Name = "dgvProxyUrls";
            this.dgvProxyUrls.ReadOnly = true;
            dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("宋体", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.WrapMode = DataGridViewTriState.True;
            this.dgvProxyUrls.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dgvProxyUrls.RowHeadersVisible = false;
            this.dgvProxyUrls.RowTemplate.Height = 23;
            this.dgvProxyUrls.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvProxyUrls.Size = new System.Drawing.Size(423, 157);
            this.dgvProxyUrls.TabIndex = 10;
            this.dgvProxyUrls.CellDoubleClick += new DataGridViewCellEventHandler(this.dgvProxyUrls_CellDoubleClick);
            this.Column1.HeaderText = "名称";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column2.HeaderText = "地址";
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.Width = 150;
            this.Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.Column3.HeaderText = "提取规则";
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            this.pictureBox1.Image = (Image)componentResourceManager.GetObject("pictureBox1.Image");
            this.pictureBox1.Location = new System.Drawing.Point(458, 138);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(22, 20);
            this.pictureBox1.TabIndex = 9;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Visible = false;
            this.btnImportFromWeb.AccessibleRole = AccessibleRole.PushButton;
            this.btnImportFromWeb.ColorTable = eButtonColor.Office2007WithBackground;
            this.btnImportFromWeb.Location = new System.Drawing.Point(438, 98);
            this.btnImportFromWeb.Name = "btnImportFromWeb";
            this.btnImportFromWeb.Size = new System.Drawing.Size(64, 23);
            this.btnImportFromWeb.Style = eDotNetBarStyle.Windows7;
            this.btnImportFromWeb.TabIndex = 1;
            this.btnImportFromWeb.Text = "导入";
            this.btnImportFromWeb.Click += new EventHandler(this.btnImport_Click);
            this.btnZhima.AccessibleRole = AccessibleRole.PushButton;
            this.btnZhima.ColorTable = eButtonColor.Office2007WithBackground;
            this.btnZhima.Location = new System.Drawing.Point(405, 176);
            this.btnZhima.Name = "btnZhima";
            this.btnZhima.Size = new System.Drawing.Size(95, 23);
            this.btnZhima.Style = eDotNetBarStyle.Windows7;
            this.btnZhima.Symbol = "\uF004";
            this.btnZhima.SymbolSize = 10f;
            this.btnZhima.TabIndex = 52;
            this.btnZhima.Text = "芝麻代理";
            this.btnZhima.TextColor = System.Drawing.Color.Red;
            this.btnZhima.Click += new EventHandler(this.btnZhima_Click);
            this.btnAddUrl.AccessibleRole = AccessibleRole.PushButton;
            this.btnAddUrl.ColorTable = eButtonColor.Office2007WithBackground;
            this.btnAddUrl.Location = new System.Drawing.Point(438, 14);
            this.btnAddUrl.Name = "btnAddUrl";
            this.btnAddUrl.Size = new System.Drawing.Size(64, 23);
            this.btnAddUrl.Style = eDotNetBarStyle.Windows7;
            this.btnAddUrl.TabIndex = 1;
            this.btnAddUrl.Text = "添加";
            this.btnAddUrl.Click += new EventHandler(this.btnAddUrl_Click);
            this.btnDel.AccessibleRole = AccessibleRole.PushButton;
            this.btnDel.ColorTable = eButtonColor.Office2007WithBackground;
            this.btnDel.Location = new System.Drawing.Point(438, 54);
            this.btnDel.Name = "btnDel";
            this.btnDel.Size = new System.Drawing.Size(64, 23);
            this.btnDel.Style = eDotNetBarStyle.Windows7;
            this.btnDel.TabIndex = 1;
            this.btnDel.Text = "删除";
            this.btnDel.Click += new EventHandler(this.btnDel_Click);
            this.groupPanel1.BackColor = System.Drawing.Color.Transparent;
            this.groupPanel1.ColorSchemeStyle = eDotNetBarStyle.Office2007;
            this.groupPanel1.Controls.Add(this.tbProxyRegex);
            this.groupPanel1.Controls.Add(this.labelX2);
            this.groupPanel1.Controls.Add(this.btnImportFromFile);
            this.groupPanel1.DisabledBackColor = System.Drawing.Color.Empty;
            this.groupPanel1.DrawTitleBox = false;
            this.groupPanel1.Location = new System.Drawing.Point(8, 251);
            this.groupPanel1.Name = "groupPanel1";
            this.groupPanel1.Size = new System.Drawing.Size(516, 69);
            this.groupPanel1.Style.BackColor2SchemePart = eColorSchemePart.PanelBackground2;
            this.groupPanel1.Style.BackColorGradientAngle = 90;
            this.groupPanel1.Style.BackColorSchemePart = eColorSchemePart.PanelBackground;
            this.groupPanel1.Style.BorderBottom = eStyleBorderType.Solid;
            this.groupPanel1.Style.BorderBottomWidth = 1;
            this.groupPanel1.Style.BorderColorSchemePart = eColorSchemePart.PanelBorder;
            this.groupPanel1.Style.BorderLeft = eStyleBorderType.Solid;
            this.groupPanel1.Style.BorderLeftWidth = 1;
            this.groupPanel1.Style.BorderRight = eStyleBorderType.Solid;
            this.groupPanel1.Style.BorderRightWidth = 1;
            this.groupPanel1.Style.BorderTop = eStyleBorderType.Solid;
            this.groupPanel1.Style.BorderTopWidth = 1;
            this.groupPanel1.Style.CornerDiameter = 4;
            this.groupPanel1.Style.CornerType = eCornerType.Rounded;
            this.groupPanel1.Style.TextColorSchemePart = eColorSchemePart.PanelText;
            this.groupPanel1.Style.TextLineAlignment = eStyleTextAlignment.Near;
            this.groupPanel1.StyleMouseDown.CornerType = eCornerType.Square;
            this.groupPanel1.StyleMouseOver.CornerType = eCornerType.Square;
            this.groupPanel1.TabIndex = 4;
            this.groupPanel1.Text = "从文本文件中导入（一行一个，必填参数ip,port; 可选参数type,user,pwd）";
            this.tbProxyRegex.Border.Class = "TextBoxBorder";
            this.tbProxyRegex.Border.CornerType = eCornerType.Square;
            this.tbProxyRegex.Location = new System.Drawing.Point(76, 3);
            this.tbProxyRegex.Name = "tbProxyRegex";
            this.tbProxyRegex.PreventEnterBeep = true;
            this.tbProxyRegex.Size = new System.Drawing.Size(314, 21);
            this.tbProxyRegex.TabIndex = 32;
            this.tbProxyRegex.Text = @"(?<ip>((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?))[: ：](?<port>\d+)[-:]*(?<type>(HTTP|SOCKS4|SOCKS5))*";
            this.labelX2.BackColor = System.Drawing.Color.Transparent;
            this.labelX2.BackgroundStyle.CornerType = eCornerType.Square;
            this.labelX2.Location = new System.Drawing.Point(9, 3);
            this.labelX2.Name = "labelX2";
            this.labelX2.Size = new System.Drawing.Size(78, 21);
            this.labelX2.TabIndex = 1;
            this.labelX2.Text = "提取正则：";
            this.btnImportFromFile.AccessibleRole = AccessibleRole.PushButton;
            this.btnImportFromFile.ColorTable = eButtonColor.Office2007WithBackground;
            this.btnImportFromFile.Location = new System.Drawing.Point(436, 3);
            this.btnImportFromFile.Name = "btnImportFromFile";
            this.btnImportFromFile.Size = new System.Drawing.Size(66, 23);
            this.btnImportFromFile.Style = eDotNetBarStyle.Windows7;
            this.btnImportFromFile.TabIndex = 1;
            this.btnImportFromFile.Text = "浏览";
            this.btnImportFromFile.Click += new EventHandler(this.btnImportFromFile_Click);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new System.Drawing.Size(525, 335);
            base.Controls.Add(this.groupPanel1);
            base.Controls.Add(this.groupProxySet);
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "ImportProxy";
            base.ShowIcon = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "批量导入二级代理";
            base.FormClosing += new FormClosingEventHandler(this.ImportProxy_FormClosing);
            this.groupProxySet.ResumeLayout(false);
            this.groupProxySet.PerformLayout();
            ((ISupportInitialize)this.numInterval).EndInit();
            ((ISupportInitialize)this.dgvProxyUrls).EndInit();
            ((ISupportInitialize)this.pictureBox1).EndInit();
            this.groupPanel1.ResumeLayout(false);
            base.ResumeLayout(false);
        }
    }
}
