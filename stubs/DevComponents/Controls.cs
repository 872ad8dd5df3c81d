// Stand-in for the DevComponents DotNetBar UI library (written from its callers here): namespace DevComponents.DotNetBar.Controls.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar.Controls
{
    public class TextBoxX : TextBox
    {
        /// <summary>
        /// Border is only stored here, while DotNetBar's TextBoxX paints its border from it.
        /// </summary>
        public ElementStyle Border { get; } = new ElementStyle();
        /// <summary>
        /// Only stored; DotNetBar's TextBoxX suppresses the beep on Enter, this stub leaves plain
        /// TextBox behavior.
        /// </summary>
        public bool PreventEnterBeep { get; set; }
    }

    public class CheckBoxX : CheckBox { }

    /// <summary>An on/off toggle; its caption is OnText or OffText.</summary>
    public class SwitchButton : CheckBox
    {
        string onText = "ON", offText = "OFF";
        public event EventHandler ValueChanged;
        public SwitchButton() { Appearance = Appearance.Button; TextAlign = ContentAlignment.MiddleCenter; Text = offText; }
        public bool Value { get => Checked; set => Checked = value; }
        public string OnText { get => onText; set { onText = value; Text = Checked ? onText : offText; } }
        public string OffText { get => offText; set { offText = value; Text = Checked ? onText : offText; } }

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);
            Text = Checked ? onText : offText;
            ValueChanged?.Invoke(this, e);
        }
    }

    public class ComboBoxEx : ComboBox
    {
        public eDotNetBarStyle Style { get; set; }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
            {
                Color color = (e.State & DrawItemState.Selected) != 0 ? SystemColors.HighlightText : ForeColor;
                TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), Font, e.Bounds, color, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            }
            base.OnDrawItem(e);
        }
    }

    /// <summary>A titled panel: children are laid out below the title.</summary>
    public class GroupPanel : GroupBox
    {
        readonly Panel client = new Panel { Dock = DockStyle.Fill };
        public GroupPanel() { base.Controls.Add(client); }
        /// <summary>
        /// These style properties are only stored, while DotNetBar's GroupPanel paints title and
        /// background from them.
        /// </summary>
        public eDotNetBarStyle ColorSchemeStyle { get; set; }
        public Color DisabledBackColor { get; set; }
        public bool DrawTitleBox { get; set; }
        public ElementStyle Style { get; } = new ElementStyle();
        public ElementStyle StyleMouseDown { get; } = new ElementStyle();
        public ElementStyle StyleMouseOver { get; } = new ElementStyle();
        public new ControlCollection Controls => client.Controls;
    }

    public class DataGridViewX : DataGridView
    {
        public bool HighlightSelectedColumnHeaders { get; set; }
    }

    public class DataGridViewCheckBoxXColumn : DataGridViewCheckBoxColumn { }
}
