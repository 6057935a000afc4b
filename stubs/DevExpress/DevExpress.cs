// Stand-in for the DevExpress WinForms suite, which is not served here: not the real library.
// Thin subclasses of the WinForms types with only the members that part 013's forms set. The
// LayoutControl places each item's control at the item's Location and Size.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Svg;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { Default, True, False }

    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
    }

    public class AppearanceObject
    {
        public Font Font { get; set; }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
    }
}

namespace DevExpress.Utils.Svg
{
    public class SvgImage
    {
    }
}

namespace DevExpress.Data.Mask
{
    public class RegExpMaskManager
    {
    }
}

namespace DevExpress.LookAndFeel
{
    public class LookAndFeelSettings
    {
        public string SkinName { get; set; }
    }

    public class DefaultLookAndFeel : Component
    {
        public DefaultLookAndFeel(IContainer container)
        {
            container.Add(this);
        }

        public LookAndFeelSettings LookAndFeel { get; } = new LookAndFeelSettings();
    }
}

namespace DevExpress.XtraBars
{
    public class FormAssistant : Component
    {
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn
    {
        public string Name { get; set; }
        public string Caption { get; set; }
    }
}

namespace DevExpress.XtraSplashScreen
{
    public interface IOverlaySplashScreenHandle
    {
        bool Close();
    }

    public static class SplashScreenManager
    {
        private class Overlay : IOverlaySplashScreenHandle
        {
            private readonly Control owner;

            public Overlay(Control owner)
            {
                this.owner = owner;
                owner.Cursor = Cursors.WaitCursor;
            }

            public bool Close()
            {
                owner.Cursor = Cursors.Default;
                return true;
            }
        }

        /// <summary>Shows the wait cursor over the owner until the handle is closed.</summary>
        public static IOverlaySplashScreenHandle ShowOverlayForm(Control owner) => new Overlay(owner);
    }
}

namespace DevExpress.XtraEditors
{
    public enum FormBorderEffect { Default, None, Shadow, Glow }

    public class FormIconOptions
    {
        public bool ShowIcon { get; set; } = true;
    }

    public class XtraForm : Form
    {
        public FormBorderEffect FormBorderEffect { get; set; }

        public FormIconOptions IconOptions { get; } = new FormIconOptions();
    }

    public static class XtraMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) =>
            MessageBox.Show(text, caption, buttons, icon);
    }

    public class RepositoryItem : ISupportInitialize
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>The stand-in does not mask input, so the settings are not kept.</summary>
    public class MaskSettings
    {
        public void Set(string name, object value)
        {
        }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        public MaskSettings MaskSettings { get; } = new MaskSettings();
    }

    public class TextEdit : TextBox
    {
        public RepositoryItemTextEdit Properties { get; } = new RepositoryItemTextEdit();
        public object StyleController { get; set; }
    }

    public class RepositoryItemPictureEdit : RepositoryItem
    {
        public bool AllowFocused { get; set; }
        public DefaultBoolean ShowEditMenuItem { get; set; }
        public bool ShowMenu { get; set; }
        public DefaultBoolean ShowZoomSubMenu { get; set; }
    }

    public class PictureEdit : PictureBox
    {
        public RepositoryItemPictureEdit Properties { get; } = new RepositoryItemPictureEdit();
    }

    public class ImageOptions
    {
        public SvgImage SvgImage { get; set; }
        public Size SvgImageSize { get; set; }
    }

    public class SimpleButton : Button
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public ImageOptions ImageOptions { get; } = new ImageOptions();
    }

    public class SidePanel : Panel
    {
        public bool AllowResize { get; set; }
    }
}

namespace DevExpress.XtraLayout
{
    public enum SizeConstraintsType { Default, SupportHorzAlignment, Custom }

    public class BaseLayoutItem : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public Point Location { get; set; }
        public Size Size { get; set; }
        public Size TextSize { get; set; }
        public bool TextVisible { get; set; } = true;
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class LayoutControlItem : BaseLayoutItem
    {
        public Control Control { get; set; }
        public Size MinSize { get; set; }
        public Size MaxSize { get; set; }
        public SizeConstraintsType SizeConstraintsType { get; set; }
    }

    public class EmptySpaceItem : BaseLayoutItem
    {
        public bool AllowHotTrack { get; set; }
    }

    public class LayoutControlGroup : BaseLayoutItem
    {
        public DefaultBoolean EnableIndentsWithoutBorders { get; set; }
        public bool GroupBordersVisible { get; set; } = true;
        public List<BaseLayoutItem> Items { get; } = new List<BaseLayoutItem>();

        /// <summary>The group's own size: the stand-in does not shrink the layout.</summary>
        public Size MinSize => Size;
    }

    public class LayoutControl : Panel, ISupportInitialize
    {
        public LayoutControl()
        {
            Dock = DockStyle.Fill;
        }

        public bool AllowCustomization { get; set; }
        public LayoutControlGroup Root { get; set; }
        public void BeginInit() { }
        public void EndInit() { }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (Root == null)
                return;
            foreach (var item in Root.Items)
                if (item is LayoutControlItem controlItem && controlItem.Control != null)
                    controlItem.Control.Bounds = new Rectangle(controlItem.Location, controlItem.Size);
        }
    }
}
