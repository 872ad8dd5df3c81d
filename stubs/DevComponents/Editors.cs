// Stand-in for the DevComponents DotNetBar UI library (written from its callers here): namespace DevComponents.Editors.
using System;
using System.Windows.Forms;
using DevComponents.DotNetBar;

namespace DevComponents.Editors
{
    public class ComboItem
    {
        public string Text { get; set; }
        public override string ToString() => Text;
    }

    public class InputButtonSettings
    {
        public eShortcut Shortcut { get; set; }
    }

    /// <summary>An int input; values outside MinValue..MaxValue are clamped.</summary>
    public class IntegerInput : NumericUpDown
    {
        public IntegerInput() { Minimum = int.MinValue; Maximum = int.MaxValue; }
        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
        public InputButtonSettings ButtonFreeText { get; } = new InputButtonSettings();
        public bool ShowUpDown { get; set; }
        public int MinValue { get => (int)Minimum; set => Minimum = value; }
        public int MaxValue { get => (int)Maximum; set => Maximum = value; }
        public new int Value { get { ValidateEditText(); return (int)base.Value; } set => base.Value = Math.Max(Minimum, Math.Min(Maximum, value)); }
    }
}
