// The properties dialog of a view (qualelia.Client.View): a tree of pages, each a control built
// from its type and arguments, loaded when shown and saved on OK; and the print colour page.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using qualelia.View.Utility;

namespace qualelia.Client.View
{
    /// <summary>
    /// A page of the properties dialog.
    /// </summary>
    public interface IViewPreferencesNode
    {
        /// <summary>
        /// Shown as the text of the page's node in the tree.
        /// </summary>
        string Caption { get; }
        Image Image { get; }
        /// <summary>
        /// Child pages, shown nested under this page in the tree.
        /// </summary>
        List<IViewPreferencesNode> Nodes { get; }
        /// <summary>
        /// May return null for a page that only groups children; ViewPropertiesForm then shows an
        /// empty page area. The form calls it at most once per node per dialog.
        /// </summary>
        Control CreateControl();
    }

    /// <summary>
    /// A page whose control is built from a type and the arguments of its constructor.
    /// </summary>
    public class ViewPreferencesNode : IViewPreferencesNode
    {
        private readonly Type controlType;
        /// <summary>
        /// Passed unchanged to the control type's constructor.
        /// </summary>
        private readonly object[] args;

        public ViewPreferencesNode(string caption, Image image, Type controlType, object[] args)
        {
            Caption = caption;
            Image = image;
            this.controlType = controlType;
            this.args = args;
            Nodes = new List<IViewPreferencesNode>();
        }

        public string Caption { get; private set; }
        public Image Image { get; private set; }
        public List<IViewPreferencesNode> Nodes { get; private set; }

        public virtual Control CreateControl()
        {
            // Activator picks the public constructor whose parameters match args, e.g. a type
            // taking one settings object is built as new T(settings); a null type gives no
            // control.
            return controlType == null ? null : (Control)Activator.CreateInstance(controlType, args);
        }
    }

    /// <summary>
    /// The pages of a view's properties; Save is raised when the user accepts them.
    /// </summary>
    public class GenericViewProperties
    {
        public GenericViewProperties()
        {
            Nodes = new List<IViewPreferencesNode>();
        }

        public List<IViewPreferencesNode> Nodes { get; private set; }

        public event EventHandler Save;

        /// <summary>
        /// A null parent adds the page at the top level, otherwise under parent; the node is
        /// returned so later calls can pass it as parent. The params array becomes the constructor
        /// arguments.
        /// </summary>
        public IViewPreferencesNode AddNode(string caption, Image image, IViewPreferencesNode parent, Type controlType, params object[] args)
        {
            IViewPreferencesNode node = new ViewPreferencesNode(caption, image, controlType, args);
            (parent == null ? Nodes : parent.Nodes).Add(node);
            return node;
        }

        /// <summary>
        /// Raised by ViewPropertiesForm only after every opened page has saved, so handlers see the
        /// saved values.
        /// </summary>
        internal void OnSave()
        {
            if (Save != null)
                Save(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Shows the pages of a GenericViewProperties in a tree; OK saves every page shown and raises Save.
    /// </summary>
    public class ViewPropertiesForm : Form
    {
        private readonly GenericViewProperties properties;
        private readonly TreeView tree = new TreeView();
        private readonly Panel page = new Panel();
        /// <summary>
        /// Pages by node, filled on first selection (null stored for nodes without a control), so
        /// each control is created and loaded once, keeps its edits when the user switches pages,
        /// and closing knows which pages to save.
        /// </summary>
        private readonly Dictionary<IViewPreferencesNode, Control> controls = new Dictionary<IViewPreferencesNode, Control>();

        public ViewPropertiesForm(GenericViewProperties properties)
        {
            this.properties = properties;
            Text = Application.ProductName;
            Size = new Size(800, 600);
            StartPosition = FormStartPosition.CenterParent;

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            // The strip is one button high plus 16 pixels of margin.
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = ok.Height + 16 };
            cancel.Location = new Point(buttons.Width - cancel.Width - 8, 8);
            ok.Location = new Point(cancel.Left - ok.Width - 8, 8);
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            // Enter closes with OK and Escape with Cancel; the DialogResult set this way decides
            // in OnFormClosed whether pages are saved.
            AcceptButton = ok;
            CancelButton = cancel;

            tree.Dock = DockStyle.Left;
            tree.Width = 180;
            tree.HideSelection = false;
            page.Dock = DockStyle.Fill;
            // The filling page is added first, so the tree and the button strip, added after it,
            // take their edges in docking before the page fills what remains.
            Controls.Add(page);
            Controls.Add(tree);
            Controls.Add(buttons);

            // The tree mirrors the node hierarchy, all nodes expanded.
            AddNodes(tree.Nodes, properties.Nodes);
            tree.ExpandAll();
            // Attached before the first node is selected, so that selection already shows the
            // first page.
            tree.AfterSelect += (s, e) => ShowPage(e.Node.Tag as IViewPreferencesNode);
            if (tree.Nodes.Count > 0)
                tree.SelectedNode = tree.Nodes[0];
        }

        private static void AddNodes(TreeNodeCollection target, List<IViewPreferencesNode> nodes)
        {
            foreach (IViewPreferencesNode node in nodes)
            {
                TreeNode treeNode = target.Add(node.Caption);
                treeNode.Tag = node;
                AddNodes(treeNode.Nodes, node.Nodes);
            }
        }

        private void ShowPage(IViewPreferencesNode node)
        {
            // Ignores tree nodes whose tag is not a page.
            if (node == null)
                return;
            Control control;
            if (!controls.TryGetValue(node, out control))
            {
                control = node.CreateControl();
                // Stored even when null, so CreateControl is not called again for that node.
                controls.Add(node, control);
                if (control != null)
                {
                    // LoadProperties runs once, at creation, so values edited on a page survive
                    // leaving it and coming back.
                    control.Dock = DockStyle.Fill;
                    (control as IViewPropertyControl)?.LoadProperties();
                }
            }
            // Only the current page is in the panel; the others stay alive in the cache.
            page.Controls.Clear();
            if (control != null)
                page.Controls.Add(control);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Only pages opened during this dialog exist, so only they are saved or cancelled;
            // unopened pages are never created.
            foreach (Control control in controls.Values)
            {
                IViewPropertyControl propertyControl = control as IViewPropertyControl;
                if (propertyControl == null)
                    continue;
                if (DialogResult == DialogResult.OK)
                    propertyControl.SaveProperties();
                else
                    propertyControl.CancelProperties();
            }
            // Save is raised after all opened pages have saved.
            if (DialogResult == DialogResult.OK)
                properties.OnSave();
            // Every cached control, shown or not, is closed and then disposed.
            foreach (Control control in controls.Values)
            {
                (control as IViewPropertyControl)?.CloseProperties();
                if (control != null)
                    control.Dispose();
            }
            controls.Clear();
            base.OnFormClosed(e);
        }
    }

    /// <summary>
    /// What a print colour is used for.
    /// </summary>
    public enum ColorPurpose
    {
        Background,
        Text,
        Foreground,
        Selection,
    }

    /// <summary>
    /// A named colour used when printing.
    /// </summary>
    public class PrintColor
    {
        public PrintColor(string name, ColorPurpose purpose, Color color)
        {
            Name = name;
            Purpose = purpose;
            Color = color;
        }

        public string Name { get; private set; }
        public ColorPurpose Purpose { get; private set; }
        /// <summary>
        /// Settable so the print page can write the chosen colour back on OK.
        /// </summary>
        public Color Color { get; set; }
    }

    /// <summary>
    /// The colours a view prints with; defaults is true while they come from the registry.
    /// </summary>
    public abstract class PrintColorSettings
    {
        protected bool defaults;
        protected List<PrintColor> printColors;

        /// <summary>
        /// The same list the print page edits, so SaveToRegistry sees the colours written back.
        /// </summary>
        public List<PrintColor> Colors { get { return printColors; } }

        public abstract void SaveToRegistry();
    }

    /// <summary>
    /// The page editing print colours; OK stores them in the registry.
    /// </summary>
    public class PrintPropertiesNode : IViewPreferencesNode
    {
        private readonly PrintColorSettings settings;

        public PrintPropertiesNode(PrintColorSettings settings)
        {
            this.settings = settings;
            Nodes = new List<IViewPreferencesNode>();
        }

        public string Caption { get { return "Print"; } }
        public Image Image { get { return null; } }
        public List<IViewPreferencesNode> Nodes { get; private set; }

        /// <summary>
        /// A new control on each call; ViewPropertiesForm keeps one per dialog.
        /// </summary>
        public Control CreateControl()
        {
            return new PrintColorsControl(settings);
        }

        private class PrintColorsControl : UserControl, IViewPropertyControl
        {
            private readonly PrintColorSettings settings;
            private readonly List<Button> buttons = new List<Button>();

            public PrintColorsControl(PrintColorSettings settings)
            {
                this.settings = settings;
                // Rows start 8 pixels down, each one a button height plus 8 pixels below the last.
                int y = 8;
                foreach (PrintColor color in settings.Colors)
                {
                    // The label sits 4 pixels lower to line up with the button's text.
                    Controls.Add(new Label { Text = color.Name, Location = new Point(8, y + 4), AutoSize = true });
                    Button button = new Button { Location = new Point(160, y), Width = 60, Tag = color };
                    // Only the button's colour changes here; the PrintColor keeps its value until
                    // SaveProperties, so Cancel discards the choice.
                    button.Click += (s, e) =>
                    {
                        using (ColorDialog dialog = new ColorDialog { Color = button.BackColor })
                            if (dialog.ShowDialog(this) == DialogResult.OK)
                                button.BackColor = dialog.Color;
                    };
                    buttons.Add(button);
                    Controls.Add(button);
                    y += button.Height + 8;
                }
            }

            public void LoadProperties()
            {
                // Each button takes the colour of the PrintColor in its Tag.
                foreach (Button button in buttons)
                    button.BackColor = ((PrintColor)button.Tag).Color;
            }

            /// <summary>
            /// Writes every button colour back, then stores all of them with one SaveToRegistry
            /// call.
            /// </summary>
            public void SaveProperties()
            {
                foreach (Button button in buttons)
                    ((PrintColor)button.Tag).Color = button.BackColor;
                settings.SaveToRegistry();
            }

            /// <summary>
            /// Nothing to undo, as the edits lived only in the button colours.
            /// </summary>
            public void CancelProperties()
            {
            }

            public void CloseProperties()
            {
            }
        }
    }
}
