// Stand-in for the DevComponents DotNetBar UI library (written from its callers here): namespace DevComponents.DotNetBar.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public enum eButtonColor { BlueWithBackground, OrangeWithBackground, Office2007WithBackground }
    public enum eDotNetBarStyle { Office2007, Office2010, Windows7, StyleManagerControlled }
    public enum eStyle { Office2010Blue, Metro }
    public enum eCornerType { Square, Rounded }
    public enum eShortcut { None, F2 }
    public enum eColorSchemePart { PanelBackground, PanelBackground2, PanelBorder, PanelText }
    public enum eStyleBorderType { None, Solid }
    public enum eStyleTextAlignment { Near, Center, Far }

    /// <summary>
    /// Every value is only stored and nothing paints from it, unlike DotNetBar, where ElementStyle
    /// drives how elements are drawn.
    /// </summary>
    public class ElementStyle
    {
        public string Class { get; set; }
        public eCornerType CornerType { get; set; }
        public int CornerDiameter { get; set; }
        public eColorSchemePart BackColorSchemePart { get; set; }
        public eColorSchemePart BackColor2SchemePart { get; set; }
        public int BackColorGradientAngle { get; set; }
        public eColorSchemePart BorderColorSchemePart { get; set; }
        public eStyleBorderType BorderTop { get; set; }
        public eStyleBorderType BorderBottom { get; set; }
        public eStyleBorderType BorderLeft { get; set; }
        public eStyleBorderType BorderRight { get; set; }
        public int BorderTopWidth { get; set; }
        public int BorderBottomWidth { get; set; }
        public int BorderLeftWidth { get; set; }
        public int BorderRightWidth { get; set; }
        public eColorSchemePart TextColorSchemePart { get; set; }
        public eStyleTextAlignment TextLineAlignment { get; set; }
    }

    public class StyleManager : Component
    {
        public StyleManager(IContainer container) { container.Add(this); }
        /// <summary>
        /// ManagerStyle and MetroColorParameters are only stored; DotNetBar's StyleManager restyles
        /// the application's DotNetBar controls when they change.
        /// </summary>
        public eStyle ManagerStyle { get; set; }
        public Metro.ColorTables.MetroColorGeneratorParameters MetroColorParameters { get; set; }
    }

    public static class MessageBoxEx
    {
        /// <summary>
        /// Shows a plain Windows message box, while DotNetBar's MessageBoxEx draws its own styled
        /// box.
        /// </summary>
        public static DialogResult Show(string text, string caption) => MessageBox.Show(text, caption);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(text, caption, buttons, icon);
    }

    public class ButtonX : Button
    {
        /// <summary>
        /// ColorTable, Style, Symbol and SymbolSize are only stored; DotNetBar's ButtonX paints its
        /// colors and symbol icon from them.
        /// </summary>
        public eButtonColor ColorTable { get; set; }
        public eDotNetBarStyle Style { get; set; }
        public string Symbol { get; set; }
        public float SymbolSize { get; set; }
        public Color TextColor { get => ForeColor; set => ForeColor = value; }
        public new void PerformClick() => OnClick(EventArgs.Empty);
    }

    public class LabelX : Label
    {
        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
    }

    /// <summary>An item of an ItemPanel or a SuperTabControl; Changed lets the owner show the new state.</summary>
    public class BaseItem
    {
        string text, tooltip;
        bool enabled = true;
        internal Action Changed;
        public string Name { get; set; }
        public string Text { get => text; set { text = value; Changed?.Invoke(); } }
        public string Tooltip { get => tooltip; set { tooltip = value; Changed?.Invoke(); } }
        public bool Enabled { get => enabled; set { enabled = value; Changed?.Invoke(); } }
    }

    public class ButtonItem : BaseItem
    {
        public string Symbol { get; set; }
        public event EventHandler Click;
        internal void RaiseClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    public class SubItemsCollection : Collection<BaseItem>
    {
        readonly Action changed;
        internal SubItemsCollection(Action changed) { this.changed = changed; }
        public void AddRange(BaseItem[] items) { foreach (BaseItem item in items) Add(item); }
        protected override void InsertItem(int index, BaseItem item) { base.InsertItem(index, item); changed(); }
    }

    /// <summary>A strip of buttons, one per ButtonItem; a button shows the item's Text, or its Tooltip when the item has no Text.</summary>
    public class ItemPanel : FlowLayoutPanel
    {
        readonly ToolTip tip = new ToolTip();
        public SubItemsCollection Items { get; }
        public ItemPanel() { Items = new SubItemsCollection(Rebuild); }

        void Rebuild()
        {
            while (Controls.Count > 0) Controls[0].Dispose();
            foreach (BaseItem item in Items)
            {
                Button b = new Button { AutoSize = true, Name = item.Name };
                if (item is ButtonItem bi) b.Click += (s, e) => bi.RaiseClick();
                item.Changed = () =>
                {
                    b.Text = string.IsNullOrEmpty(item.Text) ? item.Tooltip : item.Text;
                    b.Enabled = item.Enabled;
                    tip.SetToolTip(b, item.Tooltip);
                };
                item.Changed();
                Controls.Add(b);
            }
        }
    }

    public class SuperTabItem : BaseItem
    {
        Control attached;
        public Control AttachedControl { get => attached; set { attached = value; Changed?.Invoke(); } }
    }

    public class SuperTabControlPanel : TabPage
    {
        public SuperTabItem TabItem { get; set; }
    }

    /// <summary>Tabs in the order of Tabs, each titled with its item's Text.</summary>
    public class SuperTabControl : TabControl
    {
        bool syncing;
        public SubItemsCollection Tabs { get; }
        public SuperTabControl() { Tabs = new SubItemsCollection(Sync); }
        public int SelectedTabIndex { get => SelectedIndex; set => SelectedIndex = value; }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            Sync();
        }

        void Sync()
        {
            if (syncing) return;
            syncing = true;
            SuperTabItem[] items = Tabs.OfType<SuperTabItem>().ToArray();
            foreach (SuperTabItem item in items)
            {
                item.Changed = Sync;
                if (item.AttachedControl is TabPage page) page.Text = item.Text;
            }
            TabPage[] current = TabPages.Cast<TabPage>().ToArray();
            TabPage[] order = items.Select(i => i.AttachedControl).OfType<TabPage>().Where(current.Contains).Concat(current).Distinct().ToArray();
            if (!order.SequenceEqual(current))
            {
                TabPages.Clear();
                TabPages.AddRange(order);
            }
            syncing = false;
        }
    }
}

namespace DevComponents.DotNetBar.Metro.ColorTables
{
    public class MetroColorGeneratorParameters
    {
        public MetroColorGeneratorParameters(Color canvasColor, Color baseColor) { CanvasColor = canvasColor; BaseColor = baseColor; }
        public Color CanvasColor { get; }
        public Color BaseColor { get; }
    }
}
