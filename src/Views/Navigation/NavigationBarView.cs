/*
 * Builds the navigation accordion elements. A fixed list of item descriptors, each with an icon,
 * name, tag and tooltip text, is turned into AccordionControlElement instances once in the
 * constructor. Two properties then look up single elements by name.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.Utils;
using DevExpress.Utils.Svg;
using DevExpress.XtraBars.Navigation;

namespace ZalbeDex.UploadMeterData.Views.Navigation;

/// <summary>
/// Holds the data for one navigation element. ViewName becomes the element's Name and ViewTag its
/// Tag.
/// </summary>
internal class NavigationBarItem {
    public SvgImage SvgImage { get; set; }
    public string ViewName { get; set; }
    public object ViewTag { get; set; }
    public string ViewText { get; set; }

    public NavigationBarItem(SvgImage svgImage = null, string viewName = "", object viewTag = null, string viewText = "") {
        SvgImage = svgImage;
        ViewName = viewName;
        ViewTag = viewTag;
        ViewText = viewText;
    }
}

public class NavigationBarView {
    private const int DefaultHeight = 60;

    private readonly List<NavigationBarItem> _navigationItems;
    private readonly List<AccordionControlElement> _navigationBarViewItems;

    public NavigationBarView() {
        // This order sets the order of NavigationBarViewItems. The name strings must match the
        // ones the lookup properties search for.
        _navigationItems = new List<NavigationBarItem> {
            new NavigationBarItem(Properties.Resources.MenuUpload, "uploadMeterListItem", "UploadMeterList", StringId.Upload),
            new NavigationBarItem(Properties.Resources.MenuAbout, "aboutItem", "AboutControl", StringId.About)
        };

        // Elements are created only here, so every property returns these same instances.
        _navigationBarViewItems = _navigationItems.Select(item => CreateAccordionControlElement(item)).ToList();
    }

    public List<AccordionControlElement> NavigationBarViewItems => _navigationBarViewItems;

    /// <summary>
    /// Returns null if no element has that name, for example when a descriptor's name is changed
    /// without changing this string.
    /// </summary>
    public AccordionControlElement AboutNavigationBarView => NavigationBarViewItems.FirstOrDefault(item => item.Name == "aboutItem");

    public AccordionControlElement UploadMeterListNavigationBarView => NavigationBarViewItems.FirstOrDefault(item => item.Name == "uploadMeterListItem");

    private AccordionControlElement CreateAccordionControlElement(NavigationBarItem item) {
        var element = new AccordionControlElement {
            Height = DefaultHeight,
            ImageOptions = {
                SvgImage = item.SvgImage,
                SvgImageSize = new System.Drawing.Size(32, 32)
            },
            Name = item.ViewName,
            Tag = item.ViewTag,
            Style = ElementStyle.Item
        };

        // The element gets no Text, so ViewText appears only in this one-item tooltip.
        var superTip = new SuperToolTip();
        var toolTipItem = new ToolTipItem() { Text = item.ViewText };
        superTip.Items.Add(toolTipItem);
        element.SuperTip = superTip;

        return element;
    }
}
