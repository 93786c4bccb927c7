/*
 * Browse dialogs over an XML-DA server's address space. The base form builds a tree of branches
 * one level at a time: the root is filled from the starting path, and each node is filled from the
 * server only when it first expands, using a placeholder child so that it shows an expander. The
 * node's Tag holds the server ItemName, which is used both to browse below it and as the result
 * when OK is pressed. The item dialog builds on this by listing the items of the selected branch
 * and taking an optional array index.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using xmldanet;
using xmldanet.xmlda;

namespace StudioOpcManaged.XmlClient
{
    /// <summary>
    /// Picks a branch of the server's address space below the starting path ("" is the root);
    /// the branches open as they are expanded, and the current path is selected.
    /// </summary>
    public class browseLst : Form
    {
        protected readonly XmlServer _server;
        internal readonly TreeView Tree = new TreeView { HideSelection = false };
        protected readonly Button _ok = new Button { Text = "OK" };

        public browseLst(XmlServer server, string startingPath, string currentPath)
        {
            _server = server;
            Text = "Browse";
            ClientSize = new Size(320, 360);
            Tree.SetBounds(10, 10, 300, 300);
            _ok.Location = new Point(150, 325);
            Button cancel = new Button { Text = "Cancel", Location = new Point(235, 325), DialogResult = DialogResult.Cancel };
            _ok.Click += (s, e) => OnOk();
            Controls.AddRange(new Control[] { Tree, _ok, cancel });
            AcceptButton = _ok;
            CancelButton = cancel;
            // Expanding a node browses below its Tag, the node's ItemName. Expand itself fills the
            // node only once, so later expansions do not contact the server again.
            Tree.BeforeExpand += (s, e) => Expand(e.Node.Nodes, (string)e.Node.Tag);
            Expand(Tree.Nodes, startingPath ?? "");
            // The root must be filled before this, because Select matches names against nodes that
            // already exist.
            Select(currentPath);
        }

        public string SelectedNode { get; protected set; }

        protected BrowseElement[] Children(string itemName, browseFilter filter)
        {
            string continuation = null;
            BrowseElement[] elements;
            OPCError[] errors;
            bool more;
            // Passes no continuation point and ignores the errors and the more-elements flag. Only
            // the elements that this single browse call returns are shown.
            _server.Browse(null, null, null, "", itemName, ref continuation, 0, filter, null, null, false, false, false, out elements, out errors, out more);
            // Turns a null element list into an empty one, so callers can iterate over it without
            // a null check.
            return elements ?? new BrowseElement[0];
        }

        /// <summary>
        /// Fills a branch once with its branches; each gets a placeholder so it can be expanded.
        /// </summary>
        private void Expand(TreeNodeCollection nodes, string itemName)
        {
            // A single untagged child is the "" placeholder that the fill loop below adds, so it
            // is removed and the branch is filled. Any other non-empty collection was filled
            // earlier, so the method stops here.
            if (nodes.Count == 1 && nodes[0].Tag == null)
                nodes.Clear();
            else if (nodes.Count > 0)
                return;
            foreach (BrowseElement element in Children(itemName, browseFilter.branch))
            {
                TreeNode node = nodes.Add(element.Name);
                // Stores the element's ItemName, which later browses and OnOk use, while the
                // node's Text shows only the element's Name.
                node.Tag = element.ItemName;
                node.Nodes.Add("");
            }
        }

        private void Select(string path)
        {
            TreeNodeCollection nodes = Tree.Nodes;
            // Splits the path on '/' and drops empty parts. Each part is matched against the
            // visible Text, not the Tag. For "A/B" this selects A, expands it so that its children
            // are fetched, and then selects B under it. If a part is not found, the search stops
            // and the deepest node matched so far stays selected.
            foreach (string part in (path ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                TreeNode node = nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == part);
                if (node == null)
                    return;
                Tree.SelectedNode = node;
                node.Expand();
                nodes = node.Nodes;
            }
        }

        protected virtual void OnOk()
        {
            // With nothing selected, OK does nothing and the dialog stays open.
            if (Tree.SelectedNode == null)
                return;
            SelectedNode = (string)Tree.SelectedNode.Tag;
            DialogResult = DialogResult.OK;
        }
    }

    /// <summary>
    /// Picks an item: the branch tree, the items of the selected branch, and for an array item the
    /// element index ("" for the whole item).
    /// </summary>
    public class browseItemLst : browseLst
    {
        internal readonly ListBox Items = new ListBox();
        internal readonly TextBox Index = new TextBox();

        public browseItemLst(XmlServer server, string startingPath, string currentPath)
            : base(server, startingPath, currentPath)
        {
            ClientSize = new Size(560, 360);
            Items.SetBounds(320, 10, 230, 270);
            Index.SetBounds(420, 290, 130, 22);
            Controls.AddRange(new Control[] { Items, Index, new Label { Text = "Array index", Location = new Point(320, 293), AutoSize = true } });
            Tree.AfterSelect += (s, e) => ListItems((string)e.Node.Tag);
            // Runs after the base constructor, so a node selected from currentPath already exists.
            // With no selection, the items listed are those directly below the starting path.
            ListItems(Tree.SelectedNode == null ? startingPath ?? "" : (string)Tree.SelectedNode.Tag);
        }

        private BrowseElement[] _items = new BrowseElement[0];

        public string ArrayIndex { get; private set; }

        private void ListItems(string itemName)
        {
            _items = Children(itemName, browseFilter.item);
            Items.Items.Clear();
            Items.Items.AddRange(_items.Select(e => e.Name).ToArray());
        }

        protected override void OnOk()
        {
            string index = Index.Text.Trim();
            // The index must be empty or all digits. An empty string passes All because it has no
            // characters, which means the whole item is chosen. A value such as "1a" blocks OK.
            if (Items.SelectedIndex < 0 || !index.All(char.IsDigit))
                return;
            // The ListBox rows were added from _items in the same order, so the selected row's
            // index points to the matching element.
            SelectedNode = _items[Items.SelectedIndex].ItemName;
            ArrayIndex = index;
            DialogResult = DialogResult.OK;
        }
    }
}
