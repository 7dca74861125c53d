using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.View;
using qualelia.View.Utility;

namespace qualelia.View.velveNor
{
	/// <summary>
	/// AutoAdaptive tree control
	/// </summary>
	internal class AATreeControl : Control, IPrintable
	{
		AAGroup						root;
		RootSidePicker				rootPicker;
		SeparatorControl			sepControl;
		AALeaf						maximizedLeaf = null;
		
		private List<AALeaf>		leafs;
		private List<AAGroup>		groups;

		// selection
		private List<AALeaf>		selectedLeafs;
		private List<Control>		selectedControls;

		private int					lastSelectedIndex = -1;

		// posting
		private PrintSettings		printSettings = null;

		// configuration		
		private bool				allowLeafResize;
		private bool				allowLeafDrag;
		private bool				allowMinMaximize;
		private bool				showSelection;
		private Pen					borderPen;
		private Pen					forePen;
		private Pen					flashPen;

		// drag & drop
		private bool				leafDrag = false;
		private AALeaf				dragSource;
		private Side				side;
		private AALeaf				sideDestination;

		// on checkout
		private AAGroup				activeGroup;
		private AASeparator			activeSep;

		// on maximize/minimize
		private AAGroup				realRoot = null;

		Control[] selectedControlArray = null;

		private bool				forcedSelectAll;

		public AATreeControl()
		{
			AllowDrop = true;
			showSelection = true;
			allowLeafDrag = true;
			allowLeafResize = true;
			allowMinMaximize = true;

			base.ForeColor = Color.FromArgb(255, 255, 0);
			forePen = new Pen(ForeColor, 2.5f);
			borderPen = new Pen(Color.Gray);
			flashPen = new Pen(Color.FromArgb(255, 185, 0), 2.5f);

			root = new AAGroup(Align.Horizontal);
			rootPicker = new RootSidePicker(this);
			
			sepControl = new SeparatorControl();
			sepControl.BackColor = Color.AliceBlue;
			sepControl.ForeColor = Color.Gainsboro;
			sepControl.Visible = false;
			Controls.Add(sepControl);

			// initial list equal to root only
			groups = new List<AAGroup>();
			groups.Add(root);
			leafs = new List<AALeaf>();

			// in the beginning nothing's selected
			selectedLeafs = new List<AALeaf>();
			selectedControls = new List<Control>();

			printSettings = new PrintSettings();
		}

		protected override void Dispose(bool disposing)
		{
			// The base is disposed first, and only the fore and border pens are disposed here.
			base.Dispose(disposing);

			forePen.Dispose();
			borderPen.Dispose();			
			root.Dispose();			
		}

		/// <summary>
		/// determines visual group orientation from side
		/// </summary>
		/// <param name="side"></param>
		/// <returns></returns>
		public static Align GetAlign(Side side)
		{
			switch (side)
			{
			case Side.Left:
			case Side.Right:
				return Align.Horizontal;
			}
			return Align.Vertical;
		}

		/// <summary>
		/// determines if siding to a side forces the new element to lead precede the old one
		/// </summary>
		/// <param name="side"></param>
		/// <returns></returns>
		public static bool InsertsBefore(Side side)
		{
			return side == Side.Left || side == Side.Top;
		}

		/// <summary>
		/// the root node
		/// </summary>
		public AAGroup Root
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return root; }
			set
			{
				// Old leaf containers are detached before the lists are rebuilt from the new root.
				foreach (AALeaf leaf in leafs)
					Controls.Remove(leaf.Container);
				leafs.Clear();
				groups.Clear();
				selectedLeafs.Clear();
				selectedControls.Clear();
				lastSelectedIndex = -1;

				root = value;
				root.AddSubLeafsTo(leafs);
				root.AddSubGroupsTo(groups);

				foreach (AALeaf leaf in leafs)
					Controls.Add(leaf.Container);
			}
		}

		/// <summary>
		/// determines whether the side picker controls are visible
		/// </summary>
		public bool ShowSidePickers
		{
			set
			{
				rootPicker.Visible = value;
				foreach (AALeaf leaf in leafs)
					leaf.ShowSidePicker = value;
			}
		}

		/// <summary>
		/// gets or sets the visibility of the root side picker
		/// </summary>
		public bool ShowRootPicker
		{
			set { rootPicker.Visible = value; }
		}

		/// <summary>
		/// determines if the user can adapt the leaf sizes to his needs
		/// </summary>
		public bool AllowLeafResize
		{
			get { return allowLeafResize; }
			set { allowLeafResize = value; }
		}

		/// <summary>
		/// allows the leafs to be dragged, allowed only if there 
		/// </summary>
		public bool AllowLeafDrag
		{
			// Dragging needs at least two leafs and no maximised leaf.
			get { return allowLeafDrag && !Maximized && leafs.Count > 1; }
			set { allowLeafDrag = value; }
		}

		/// <summary>
		/// allows individual leafs to be maximized
		/// </summary>
		public bool AllowMinMaximize
		{
			// Maximising needs two leafs; restoring is always allowed while maximised.
			get { return allowMinMaximize && (Maximized || !Maximized && leafs.Count > 1); }
			set { allowMinMaximize = value; }
		}

		/// <summary>
		/// allows selection of leafs
		/// </summary>
		public bool ShowSelection
		{
			get { return showSelection && !Maximized && leafs.Count > 1; }
			set
			{
				// Repaints only when the effective value, which also depends on maximise state and
				// leaf count, flips.
				bool needsUpdate = ShowSelection;
				showSelection = value;
				if (ShowSelection != needsUpdate)
					Invalidate(true);
			}
		}
		
		/// <summary>
		/// gets the number of displayed children
		/// </summary>
		public int ChildCount
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return leafs.Count; }
		}

		/// <summary>
		/// gets the pen used for leaf borders
		/// </summary>
		public Pen BorderPen
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return borderPen; }
		}

		/// <summary>
		/// gets or sets the color of the separators
		/// </summary>
		public Color BorderColor
		{
			get { return borderPen.Color; }
			set
			{
				if (value != borderPen.Color)
				{
					borderPen.Dispose();
					borderPen = new Pen(value, 2.5f);
					sepControl.ForeColor = value;
					Invalidate(true);
				}
			}
		}

		/// <summary>
		/// gets the pen used for text rendering
		/// </summary>
		public Pen ForePen
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return forePen; }
		}

		public override Color ForeColor
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return base.ForeColor; }
			set
			{
				if (value != forePen.Color)
				{
					forePen.Dispose();
					forePen = new Pen(value);
					base.ForeColor = value;
					Invalidate(true);
				}
			}
		}

		/// <summary>
		/// gets the pen used, when a leaf is actualized
		/// </summary>
		public Pen FlashPen
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return flashPen; }
		}

		/// <summary>
		/// gets or sets the color of ... flashing :)
		/// </summary>
		public Color FlashColor
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return flashPen.Color; }
			set
			{
				if (value != flashPen.Color)
				{
					flashPen.Dispose();
					flashPen = new Pen(value);
				}
			}
		}

		/// <summary>
		/// print properties
		/// </summary>
		public PrintSettings PrintSettings
		{
			get { return printSettings; }
		}

		/// <summary>
		/// enlists all children in the order they appear on screen
		/// </summary>
		public List<Control> OrderedControls
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				List<Control> tmp = new List<Control>(leafs.Count);
				root.GetOrderedControls(tmp);
				return tmp;
			}
		}

		// drag & drop

		/// <summary>
		/// only drag & drop of splits allowed
		/// </summary>
		/// <param name="e"></param>
		protected override void OnDragEnter(DragEventArgs e)
		{
			// Only leaf drags are handled here; other data goes to the base handlers.
			leafDrag = e.Data.GetData(typeof(AALeaf)) != null;
			if (!leafDrag)
				base.OnDragEnter(e);
		}

		protected override void OnDragDrop(DragEventArgs e)
		{
			if (!leafDrag)
				base.OnDragDrop(e);
		}

		/// <summary>
		/// outer side drag ends. 
		/// </summary>
		/// <param name="e"></param>
		protected override void OnDragLeave(EventArgs e)
		{
			if (!leafDrag)
				// trick: if cursor left, 
				// but is still on top of one of the inner pickers then reset
				if (!rootPicker.ContainsCursor())
					if (!leafs.Exists(delegate(AALeaf l) { return l.PickerContainsCursor(); }))
						base.OnDragLeave(e);
		}

		/// <summary>
		/// determines whether the containers are drag/dropable
		/// </summary>
		private bool AllowContainerDrag
		{
			set
			{
				foreach (AALeaf leaf in leafs)
					leaf.Container.AllowDrop = value;
			}
		}

		/// <summary>
		/// starts dragging a leaf inside
		/// </summary>
		/// <param name="dragSource"></param>
		public void LeafDragStart(AALeaf dragSource)
		{
			leafDrag = true;
			this.dragSource = dragSource;

			// The drag setting is restored afterwards; DoDragDrop blocks until the drop ends, so
			// all picker cleanup runs after it.
			bool prohibit = allowLeafDrag;
			allowLeafDrag = false;
			root.ProhibitChildDrop();

			AllowContainerDrag = true;
			rootPicker.Visible = true;
			foreach (AALeaf leaf in leafs)
			{
				leaf.DragStart();
			}
			
			// inner state:
			// * root picker visible
			// * leafs' pickers visible
			// this gets resolved in the LeafDragEnd
			DoDragDrop(dragSource, DragDropEffects.Move);
			
			rootPicker.Visible = false;
			foreach (AALeaf leaf in leafs)
			{
				leaf.DragEnd();
			}
			root.RestoreChildDrop();
			
			AllowContainerDrag = false;

			leafDrag = false;
			this.dragSource = null;
			allowLeafDrag = prohibit;
		}

		/// <summary>
		/// delegates coming pick requests to OuterGraph_Sided 
		/// or the redesiging method
		/// </summary>
		/// <param name="dragDestination"></param>
		/// <param name="side"></param>
		public void SidePickerDrop(AALeaf dragDestination, Side side)
		{
			if (leafDrag)
				LeafDragEnd(dragDestination, side);
			else
				OnExternalSideDrop(dragDestination, side);
		}

		/// <summary>
		/// ends dragging the current leaf
		/// a new root is set which fulfills the changes
		/// </summary>
	    /// <param name="dragDestination"></param>
		/// <param name="side"></param>
		public void LeafDragEnd(AALeaf dragDestination, Side side)
		{
            // A drop onto the dragged leaf itself, or a source no longer inside this control,
            // leaves the layout untouched and raises no LeafMoved.
            if (dragSource != null && dragSource.IsDescendantOf(this) && dragSource != dragDestination)
            {
                SuspendLayout();
                
                // delete original leaf
                dragSource.ParentGroup.Delete(dragSource);
                // clean the tree
                root.DeleteEmptyGroups();

                // now insert properly
                // if the destination was the root (picker), insert at root
                AAGroup parent = (dragDestination == null) ? root : dragDestination.ParentGroup;
                AANode child = (dragDestination != null) ? (AANode)dragDestination : root;
                // Insert returns a new group when the split has to wrap the current root, e.g.
                // dropping on the left of a vertical root; a null result means the root stays.
                AAGroup newRoot = parent.Insert(dragSource, child, side);
                if (newRoot != null)
                    root = newRoot;

                // delete unnecessary groups
                newRoot = root.DeleteObsoleteGroups(true);
                if (newRoot != null)
                    root = newRoot;

                ResumeLayout();

                // The flat group list feeds separator hit-testing in OnMouseMove, so it must be
                // rebuilt after any tree change.
                groups.Clear();
                root.AddSubGroupsTo(groups);

	    		if (LeafMoved != null)
		    		LeafMoved(this, EventArgs.Empty);
            }
		}
		
		/// <summary>
		/// leaf was dragged and dropped on side of control
		/// </summary>
		public event EventHandler LeafMoved;

		/// <summary>
		/// external side drop (control from plugin)
		/// </summary>
		public event EventHandler ExternalSideDrop;

		/// <summary>
		/// external source was dropped at this leaf and side.
		/// To insert, call Insert immediately!
		/// </summary>
		/// <param name="destination"></param>
		/// <param name="side"></param>
		public void OnExternalSideDrop(AALeaf destination, Side side)
		{
			this.side = side;
			sideDestination = destination;

			if (ExternalSideDrop != null)
				ExternalSideDrop(this, EventArgs.Empty);
		}
		/// <summary>
		/// inserts a control to the most recently side dropped position
		/// </summary>
		public void Insert(Control control)
		{
			if (control == null)
				return;

			// for side-less insert: 
			if (side == Side.None)
			{
				Add(control);
				return;
			}
			
			SuspendLayout();
			
			// Inserting into the one-leaf maximised tree would lose it when the real root is
			// restored, so the real layout is brought back first.
			if (Maximized)
				Minimize(true);

			AALeaf leaf = new AALeaf(control, null, this);
			leafs.Add(leaf);

			Controls.Add(leaf.Container);

			// if the destination was the root (picker), insert at root
			AAGroup parent = (sideDestination == null) ? root : sideDestination.ParentGroup;
			AANode child = (sideDestination != null) ? (AANode)sideDestination : root;
			AAGroup newRoot = parent.Insert(leaf, child, side);
			if (newRoot != null)
				root = newRoot;
          
			// delete unnecessary groups
			newRoot = root.DeleteObsoleteGroups(true);
			if (newRoot != null)
				root = newRoot;

			ResumeLayout();
			
			groups.Clear();
			root.AddSubGroupsTo(groups);

			if (forcedSelectAll)
				SelectAll();
			else
				ChangeSelection(leaf);
			
			// remember last inserted leaf to minimize development of a row of splits
			// all inserts go to the first inserted leaf (the source for the first call)
			if (sideDestination != null)
				sideDestination = leaf;
		}

		/// <summary>
		/// resizes children to match client area
		/// </summary>
		public void DoResize()
		{
			root.Bounds = ClientRectangle;
			rootPicker.Bounds = ClientRectangle;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			DoResize();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
		
			if (AllowLeafResize && e.Button == MouseButtons.None)
			{
				activeSep = null;
				activeGroup = null;

				foreach (AAGroup g in groups)
				{
					foreach (AASeparator s in g.Separators)
					{
						if (s.Bounds.Contains(e.Location))
						{
							activeGroup = g;
							activeSep = s;
							break;
						}
					}

					if (activeSep != null)
						break;
				}

				if (activeSep != null)
				{
					sepControl.PopUp(activeSep, activeGroup);
				}
			}
		}

		/// <summary>
		/// determines whether a leaf is currently in foreground mode
		/// </summary>
		public bool Maximized
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return realRoot != null; }
		}

		/// <summary>
		/// maximized being selected leaf or minimizes back
		/// </summary>
		public void MinMaximize()
		{
			if (Maximized)
				Minimize(true);
			else 
				if (leafs != null && lastSelectedIndex > -1 && lastSelectedIndex < this.leafs.Count)  
				MinMaximize(leafs[lastSelectedIndex]);
		}

		/// <summary>
		/// maximizes one leaf to fullscreen, minimizes back on subsequent calls
		/// </summary>
		/// <param name="leaf"></param>
		public void MinMaximize(AALeaf leaf)
		{
			if (Maximized)
				Minimize(true);
			else
				Maximize(leaf);
		}

		public void Maximize(AALeaf leaf)
		{
			if (leaf == null)
				return;

			// maximized leaf is the only selected one
			if (!leaf.Selected)
				ChangeSelection(leaf);

			// The real tree is parked in realRoot and a one-leaf group stands in as root;
			// Maximized is simply realRoot being non-null, so Minimize must restore root before
			// clearing realRoot.
			realRoot = root;

			foreach (AALeaf l in leafs)
				// don't hide maximized
				if (l != leaf)
					l.Container.Visible = false;

			root = new AAGroup(leaf);
			root.Bounds = ClientRectangle;
			leaf.Maximized = true;
			maximizedLeaf = leaf;
		}

		public void Minimize(bool updateBounds)
		{
			maximizedLeaf = null;
			// Only selected leafs are reset; Maximize always makes the maximised leaf selected, so
			// this covers it.
			foreach (AALeaf l in selectedLeafs)
				l.Maximized = false;

			foreach (AALeaf l in leafs)
				l.Container.Visible = true;

			root = realRoot;
			if (forcedSelectAll)
				SelectAll();

			if (updateBounds)
				root.Bounds = ClientRectangle;

			realRoot = null;
		}

		/// <summary>
		/// adds a control to the mid of the tree
		/// </summary>
		public void Add(Control control)
		{
			if (control == null)
				return;

			// Minimize(false) skips the bounds update because adding to the root relayouts
			// afterwards.
			if (Maximized)
				Minimize(false);

			AALeaf leaf = new AALeaf(control, root, this);
			root.Add(leaf);
			leafs.Add(leaf);

			Controls.Add(leaf.Container);

			if (forcedSelectAll)
				SelectAll();
			else
				ChangeSelection(leaf);
		}

		/// <summary>
		/// removes a control from the tree
		/// </summary>
		public void Remove(Control control)
		{
			AALeaf leaf = leafs.Find(delegate(AALeaf l) { return l.Child == control; });
			RemoveLeaf(leaf);
		}

		/// <summary>
		/// removes the specified leaf from the tree
		/// </summary>
		/// <param name="leaf"></param>
		private void RemoveLeaf(AALeaf leaf)
		{
			if (leaf == null)
				return;
			
			Control child = leaf.Child;

			SuspendLayout();

			if (Maximized)
				Minimize(true);

			leafs.Remove(leaf);
			leaf.ParentGroup.Delete(leaf);
			root.DeleteEmptyGroups();
			// The root itself is kept here even if DeleteObsoleteGroups would return a
			// replacement.
			root.DeleteObsoleteGroups(true);

			groups.Clear();
			root.AddSubGroupsTo(groups);

			Controls.Remove(leaf.Container);
			leaf.Dispose();

			ResumeLayout();

			// The control is taken before disposing the leaf so it can still be removed from the
			// selection.
			selectedControls.Remove(child);
			
			if (forcedSelectAll)
				SelectAll();
			else if (leafs.Count == 0)
				FireSelectionChanged();
			else if (leafs.Count == 1)
				SetSelection(leafs[0]);
			else if (selectedLeafs.Contains(leaf))
				ChangeSelection(leaf);
		}

		/// <summary>
		/// remove all leafs with empty childs
		/// </summary>
		public void RemoveEmptyLeafs()
		{
			bool finished = false;
			// RemoveLeaf changes the leafs list, which would break an active foreach, so the scan
			// restarts after each removal.
			while (!finished) // after each delete the lists changed, so better start again
			{
				finished = true;
				foreach (AALeaf leaf in leafs)
				{
					if (leaf.Child == null)  // empty leaf is found
					{
						finished = false;
						RemoveLeaf(leaf);
						break;
					}
				}
			}
		}

		#region selection management
	
		/// <summary>
		/// gets all selected controls
		/// </summary>
		public Control[] SelectedControls
		{
			get 
			{
				// The array is cached until FireSelectionChanged clears it, so callers share one
				// instance per selection state.
				if (selectedControlArray == null)
					selectedControlArray = selectedControls.ToArray();

				return selectedControlArray; 
			}
		}

		/// <summary>
		/// determines whether all controls will always be selected
		/// </summary>
		public bool ForcedSelectAll
		{
			get { return forcedSelectAll; }
			set
			{
				forcedSelectAll = value;
				if (value)
					SelectAll();
			}
		}

		/// <summary>
		/// selects all children
		/// </summary>
		public void SelectAll()
		{
			selectedLeafs.Clear();
			selectedControls.Clear();
			foreach (AALeaf leaf in leafs)
			{
				leaf.Selected = true;
				selectedLeafs.Add(leaf);
				selectedControls.Add(leaf.Child);
			}
			// After SelectAll the last index points at the final leaf; with no leafs it becomes
			// -1.
			lastSelectedIndex = leafs.Count - 1;
			FireSelectionChanged();
		}

		/// <summary>
		/// unselects all children
		/// </summary>
		public void UnSelectAll()
		{
			forcedSelectAll = false;
			foreach (AALeaf l in selectedLeafs)
				l.Selected = false;
			selectedLeafs.Clear();
			selectedControls.Clear();
			lastSelectedIndex = -1;
			FireSelectionChanged();
		}

		/// <summary>
		/// selects a specific child
		/// </summary>
		/// <param name="leaf"></param>
		public void SetSelection(AALeaf leaf)
		{
			if (selectedLeafs.Count == 1 && selectedLeafs[0] == leaf)
				return;

			foreach (AALeaf l in selectedLeafs)
			{
				if (l != leaf)
					l.Selected = false;
			}
			selectedLeafs.Clear();
			selectedControls.Clear();

			if (leaf != null)
			{
				leaf.Selected = true;
				selectedLeafs.Add(leaf);
				selectedControls.Add(leaf.Child);
				lastSelectedIndex = leafs.IndexOf(leaf);
			}
			
			FireSelectionChanged();
		}

		/// <summary>
		/// changes the selection of one child
		/// </summary>
		/// <param name="leaf"></param>
		public void ChangeSelection(AALeaf leaf)
		{	
			// While maximised the selection is frozen to the maximised leaf.
			if (Maximized) return;
			
			if (leafs.Count > 1)
			{
				if (leaf.Selected)
				{
					selectedLeafs.Remove(leaf);
					selectedControls.Remove(leaf.Child);
					// On deselect the index moves to the most recent remaining selection, or -1.
					lastSelectedIndex = selectedLeafs.Count > 0 ? leafs.IndexOf(selectedLeafs[selectedLeafs.Count - 1]) : -1;
				}
				else
				{
					selectedLeafs.Add(leaf);
					selectedControls.Add(leaf.Child);
					lastSelectedIndex = leafs.IndexOf(leaf);
				}
				leaf.Selected = !leaf.Selected;
				FireSelectionChanged();
			}
			else
				SetSelection(leaf);

		}

		/// <summary>
		/// indicates that the selection has changed
		/// </summary>
		public event EventHandler SelectionChanged;

		/// <summary>
		/// clears the cache and activates the event
		/// </summary>
		private void FireSelectionChanged()
		{
			selectedControlArray = null;
			if (SelectionChanged != null)
				SelectionChanged(this, new EventArgs());
		}

		/// <summary>
		/// causes the selected leafs to be "actualized"
		/// </summary>
		public void FlashSelection()
		{
			foreach (AALeaf l in selectedLeafs)
				l.DoFlash();
		}

		public AALeaf GetLeafFromContol(CamControl c)
		{
			if (c == null || leafs == null) return null;

			return leafs.FirstOrDefault(l => l.Child as CamControl == c);
		}

		public void MoveSelection(bool bForward)
		{
			if (leafs.Count == 0)
				return;
			if (bForward)
				lastSelectedIndex++;
			else
				lastSelectedIndex--;
			// Wraps around: stepping forward from the last leaf returns to 0, back from 0 goes to
			// the last. With no leafs nothing happens.
			if (lastSelectedIndex >= leafs.Count)
				lastSelectedIndex = 0;
			else if (lastSelectedIndex < 0)
				lastSelectedIndex = leafs.Count - 1;
			SetSelection(leafs[lastSelectedIndex]);
		}

		/// <summary>
		/// Get the last selected CamControl 
		/// </summary>
		/// <returns>last focussed CamControl; null if not available</returns>
		public Control GetLastSelectedControl()
		{
			AALeaf leaf = null;
			// The index can be stale after removals, so its range is checked before indexing.
			if (lastSelectedIndex < 0 || leafs.Count <= lastSelectedIndex || (leaf = leafs[lastSelectedIndex]) == null)
				return null;
			else
				return leaf.Child;
		}

		#endregion

		public void SaveToXml(XmlTextWriter xmlOut)
		{
			xmlOut.WriteStartElement("AATree");
			if (Maximized)
				Minimize(false);

			XmlHelper.AddElement(xmlOut, "forceSelectAll", forcedSelectAll);
			root.SaveToXml(xmlOut);
			printSettings.SaveToXml(xmlOut);

			xmlOut.WriteEndElement();
		}

		/// <summary>
		/// The path is a slash-joined list of child indexes from the root, e.g. "0/2/1"; a control
		/// not found gives an empty string.
		/// </summary>
		public string GetLocation(Control c)
		{
			List<int> list = new List<int>();
			root.GetLocation(c, list);
			string res = "";
			foreach (int i in list)
				res += i.ToString() + "/";
			if (res.EndsWith("/"))
				res = res.Substring(0, res.Length - 1);
			return res;
		}

		public AALeaf GetLeafAt(string location)
		{
			List<int> list = new List<int>();
			// Each text before a slash is parsed as one index; a leading slash or non-numeric part
			// stops the loop or makes int.Parse throw.
			int slash = location.IndexOf('/');
			while (slash > 0)
			{
				list.Add(int.Parse(location.Substring(0, slash)));
				location = location.Remove(0, slash + 1);
				slash = location.IndexOf('/');
			}
			if (location.Length > 0)
				list.Add(int.Parse(location));

			return root.GetLeaf(list);
		}

		public void LoadFromXml(XmlNode xmlIn)
		{
			XmlNode ndTree = xmlIn.SelectSingleNode("descendant::AATree");
			forcedSelectAll = XmlHelper.LoadElementBool(ndTree, "forceSelectAll");

			XmlNode rootNode = ndTree.SelectSingleNode("child::AANode");

			// Only a group root is loaded; otherwise the current tree is kept and just the print
			// colours are read.
			if (rootNode != null && rootNode.Attributes["Type"].Value == "Group")
			{
				XmlNode alignNode = rootNode.Attributes["Align"];
				// Missing Align defaults to horizontal; the value is the enum's integer.
				root = new AAGroup(alignNode == null ? Align.Horizontal : (Align)int.Parse(alignNode.Value));
				foreach (XmlNode ndSep in rootNode.SelectNodes("child::AASeparator"))
					root.Separators.Add(new AASeparator((float)double.Parse(ndSep.InnerText, XmlHelper.NumberFormat)));
				root.LoadNodesFromXml(rootNode.SelectSingleNode("child::AANodes"), this);

				groups.Clear();
				root.AddSubGroupsTo(groups);
				leafs.Clear();
				root.AddSubLeafsTo(leafs);
			}

			printSettings.LoadFromXml(ndTree);
		}

		public void UpdateSelectedLeafs(bool forcedSelectAll)
		{
			this.forcedSelectAll = forcedSelectAll;
			// Rebuilds the selection lists from the leafs' own Selected flags, as after loading;
			// the lists are cleared first. The final index is the position of the last selected
			// leaf, or -1.
			selectedLeafs.Clear();
			selectedControls.Clear();
			foreach (AALeaf leaf in leafs.FindAll(l => l.Selected))
			{
				selectedLeafs.Add(leaf);
				selectedControls.Add(leaf.Child);
				if (leafs != null)
					lastSelectedIndex = leafs.IndexOf(leaf);
			}
			lastSelectedIndex = selectedLeafs.Count > 0 ? leafs.IndexOf(selectedLeafs[selectedLeafs.Count - 1]) : -1;
			FireSelectionChanged();
		}

		public System.Drawing.Size PixelSize
        {
            get { return this.ClientSize; }
        }

		public void Print(Graphics printGfx, Rectangle printRect)
		{
			Pen selpen = new Pen(printSettings.SelectionColor, 2f);
			Brush backbrush = new SolidBrush(printSettings.BackColor);
			Pen borderpen = new Pen(PrintHelper.EnsureVisibility(printSettings.BackColor, printSettings.BackColor));

			printGfx.FillRectangle(backbrush, printRect);

			Rectangle r;
			// Maps screen bounds proportionally into the print rectangle; the selection corner
			// marks are 40 screen units scaled the same way.
			ProportionalPrintLayout layout = new ProportionalPrintLayout(ClientRectangle, printRect);
			int sel_x = layout.GetWidth(40, true);
			int sel_y = layout.GetHeight(40, true);

			foreach (AALeaf leaf in leafs)
			{
				r = layout.GetRectangle(leaf.Container.Bounds);
				// Each rectangle is shrunk by one pixel for the border, then once more so the
				// content stays inside it.
				r.Inflate(-1, -1);
				// The half-pixel offset lines a one-pixel pen up on pixel centres.
				printGfx.DrawRectangle(borderpen, r.X + 0.5f, r.Y + 0.5f, r.Width - 1, r.Height - 1);
				
				if (leaf.Selected)
				{
					printGfx.DrawLine(selpen, r.X, r.Y, r.X, r.Y + sel_y);
					printGfx.DrawLine(selpen, r.X, r.Bottom, r.X, r.Bottom - sel_y);
					printGfx.DrawLine(selpen, r.Right, r.Y, r.Right, r.Y + sel_y);
					printGfx.DrawLine(selpen, r.Right, r.Bottom, r.Right, r.Bottom - sel_y);
					printGfx.DrawLine(selpen, r.X, r.Y, r.X + sel_x, r.Y);
					printGfx.DrawLine(selpen, r.Right, r.Y, r.Right - sel_x, r.Y);
					printGfx.DrawLine(selpen, r.X, r.Bottom, r.X + sel_x, r.Bottom);
					printGfx.DrawLine(selpen, r.Right, r.Bottom, r.Right - sel_x, r.Bottom);
				}

				r.Inflate(-1, -1);
				PrintHelper.Print(printGfx, r, leaf.Child);
			}
			borderpen.Dispose();
			selpen.Dispose();
			backbrush.Dispose();
		}

        public bool GetControlAt(Point ptScreen, out CamControl cc)
        {
            foreach (AALeaf leaf in leafs)
            {
                if (leaf != null)
                {
                    cc = leaf.Child as CamControl;
                    if (cc != null)
                    {
                        if (cc.ClientRectangle.Contains(cc.PointToClient(ptScreen)))
                            return true;
                    }
                }
            }

            cc = null;
            return false;
        }
	}

	public class PrintSettings : PrintColorSettings
	{
		const string section = "Printing";

		public PrintSettings()
		{
			LoadFromRegistry();
		}

		public Color BackColor
		{ get { return printColors[0].Color; } }
		public Color ForeColor
		{ get { return printColors[1].Color; } }
		public Color SelectionColor
		{ get { return printColors[2].Color; } }

		public void LoadFromRegistry()
		{
			// The registry provides the defaults; loading from XML clears this flag.
			defaults = true;
			printColors = new List<PrintColor>(3);

			Profiler p = CamViewPlugin.Profiler;
			printColors.Add(new PrintColor(
				Properties.Resources.Background, ColorPurpose.Background,
				p.ReadProfileColor(section, "Background", Color.White)));
			printColors.Add(new PrintColor(
				Properties.Resources.Foreground, ColorPurpose.Foreground,
				p.ReadProfileColor(section, "Foreground", Color.Black)));
			printColors.Add(new PrintColor(
				Properties.Resources.Selection, ColorPurpose.Selection,
				p.ReadProfileColor(section, "Selection", Color.Gold)));
		}

		public override void SaveToRegistry()
		{
			CamViewPlugin.Profiler.WriteProfileColor(section, "Background", BackColor);
			CamViewPlugin.Profiler.WriteProfileColor(section, "Foreground", ForeColor);
			CamViewPlugin.Profiler.WriteProfileColor(section, "Selection", SelectionColor);
		}

		public void LoadFromXml(XmlNode xmlIn)
		{
			defaults = false;
            // A missing Printing section makes the indexer return null, which is caught so the
            // registry colours remain.
            try // to avoid crash in Windows 7
            {
                xmlIn = xmlIn[section];
                printColors[0].Color = XmlHelper.LoadElementColor(xmlIn, "Background", Color.White);
                printColors[1].Color = XmlHelper.LoadElementColor(xmlIn, "Foreground", Color.Black);
                printColors[2].Color = XmlHelper.LoadElementColor(xmlIn, "Selection", Color.Gold);
            }
            catch (NullReferenceException) { }
		}

		public void SaveToXml(XmlTextWriter xmlOut)
		{
			xmlOut.WriteStartElement(section);

			XmlHelper.AddElement(xmlOut, "Background", BackColor);
			XmlHelper.AddElement(xmlOut, "Foreground", ForeColor);
			XmlHelper.AddElement(xmlOut, "Selection", SelectionColor);

			xmlOut.WriteEndElement();
		}

	}
}
