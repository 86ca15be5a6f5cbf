// Stand-in for DevExpress.XtraBars navigation and buttons and DevExpress.XtraEditors validation
// (no registry serves DevExpress), over plain Windows Forms controls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Svg;

namespace DevExpress.XtraBars.Navigation
{
    public enum ElementStyle { Group, Item }

    public class AccordionElementImageOptions
    {
        public SvgImage SvgImage { get; set; }
        public Size SvgImageSize { get; set; }
    }

    public class AccordionControlElement
    {
        public int Height { get; set; }
        public AccordionElementImageOptions ImageOptions { get; } = new AccordionElementImageOptions();
        public string Name { get; set; }
        public object Tag { get; set; }
        public ElementStyle Style { get; set; }
        public SuperToolTip SuperTip { get; set; }
    }

    public class ElementClickEventArgs : EventArgs
    {
        public ElementClickEventArgs(AccordionControlElement element)
        {
            Element = element;
        }

        public AccordionControlElement Element { get; }
    }

    /// <summary>A column of buttons, one an element, captioned with the element's text or tooltip.</summary>
    public class AccordionControl : FlowLayoutPanel
    {
        private readonly ToolTip _toolTip = new ToolTip();

        public AccordionControl()
        {
            FlowDirection = FlowDirection.TopDown;
            WrapContents = false;
        }

        public List<AccordionControlElement> Elements { get; } = new List<AccordionControlElement>();

        public event EventHandler<ElementClickEventArgs> ElementClick;

        public void AddElements(IEnumerable<AccordionControlElement> elements)
        {
            foreach (AccordionControlElement element in elements)
            {
                Elements.Add(element);
                string tip = element.SuperTip?.Items.FirstOrDefault()?.Text;
                // Every element becomes a flat button here whatever its Style, so Group elements
                // hold no child elements and neither expand nor collapse, unlike in DevExpress.
                var button = new Button { Name = element.Name, Text = tip, Height = element.Height, Width = Width - 8 };
                _toolTip.SetToolTip(button, tip);
                button.Click += (sender, e) => SelectElement(element);
                Controls.Add(button);
            }
        }

        public void SelectElement(AccordionControlElement element)
        {
            ElementClick?.Invoke(this, new ElementClickEventArgs(element));
        }
    }
}

namespace DevExpress.XtraBars.Docking2010
{
    /// <summary>
    /// In this stub a WindowsUIButton is itself a Windows Forms Button, whereas in DevExpress it is
    /// a button entry of a WindowsUIButtonPanel and not a control.
    /// </summary>
    public class WindowsUIButton : Button
    {
        public string Caption
        {
            get { return Text; }
            set { Text = value; }
        }
    }
}

namespace DevExpress.XtraEditors.DXErrorProvider
{
    public abstract class ValidationRule
    {
        public string ErrorText { get; set; }

        public abstract bool Validate(Control control, object value);
    }

    /// <summary>Checks each control's text against its rule and shows the failing rule's ErrorText beside it.</summary>
    public class DXValidationProvider : Component
    {
        private readonly Dictionary<Control, ValidationRule> _rules = new Dictionary<Control, ValidationRule>();
        private readonly ErrorProvider _errorProvider = new ErrorProvider();

        public void SetValidationRule(Control control, ValidationRule rule)
        {
            _rules[control] = rule;
        }

        public bool Validate()
        {
            bool valid = true;
            foreach (KeyValuePair<Control, ValidationRule> rule in _rules)
            {
                // The rule gets the control's Text as the value, whereas DevExpress passes an
                // editor's EditValue, which need not be a string.
                bool ok = rule.Value.Validate(rule.Key, rule.Key.Text);
                _errorProvider.SetError(rule.Key, ok ? "" : rule.Value.ErrorText);
                valid &= ok;
            }
            return valid;
        }
    }
}
