/*
 * Keeps a view's scenario: named layouts built as trees of groups and leaves, rules, and an
 * enabled flag. ScenarioSettings is the snapshot kept in XML, read from and written to a Scenario
 * element with Layout and Rule children. ScenarioPlayer holds the live rules and its own layout
 * copies. CreateSettings snapshots them, and ApplySettings replaces them, reusing rules by Id and
 * disposing dropped ones inside the provider's reference-change bracket. Each AdvanceTime call
 * advances every rule; when enabled and a rule has fired since the previous call, the view
 * activates the rule that fired last.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using System.Linq;

using qualelia.CaptureCAM;
using qualelia.Client.Data;
using qualelia.Logging;
using qualelia.View.Utility;

namespace qualelia.View.velveNor
{
    class Layout : IComparable<Layout>
    {
        string name;
        AAGroup root;
        /// <summary>
        /// Cached count of the leaves under root. Only the constructors and LoadFromXml refresh it,
        /// so changes made through Root leave it stale.
        /// </summary>
        int leafCount;

        public Layout(string name)
        {
            this.name = name;

            root = new AAGroup(Align.Horizontal);
            // A new layout is a horizontal group holding one empty leaf, so its leaf count is 1.
            root.Add(new AALeaf(null, root, null));

            UpdateLeafCount();
        }
        public Layout(string name, AAGroup root)
        {
            this.name = name;
            // Clone goes through this constructor, so each layout keeps root.Copy() and not the
            // group it was given.
            this.root = root.Copy();

            UpdateLeafCount();
        }
        public Layout Clone() { return new Layout(name, root); }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public AAGroup Root { get { return root; } }

        void UpdateLeafCount()
        {
            var leafs = new List<AALeaf>();
            root.AddSubLeafsTo(leafs);
            leafCount = leafs.Count;
        }
        public int LeafCount { get { return leafCount; } }

        //load-save
        #region
        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Layout");

            XmlHelper.AddElement(xmlOut, "Name", name);

            root.SaveToXml(xmlOut);

            xmlOut.WriteEndElement();
        }

        public static Layout LoadFromXml(XmlNode xmlIn)
        {
            // A missing Name gives "". The constructor's one-leaf root is then filled from the
            // same node.
            var newLayout = new Layout(XmlHelper.LoadElementString(xmlIn, "Name", ""));

            newLayout.root.LoadNodesFromXml(xmlIn, null);

            // A non-null result of DeleteObsoleteGroups replaces the root; the count is taken only
            // afterwards, so it matches the final tree.
            var fixRoot = newLayout.root.DeleteObsoleteGroups(true);
            if (fixRoot != null)
                newLayout.root = fixRoot;

            newLayout.UpdateLeafCount();

            return newLayout;
        }
        #endregion

        //painting
        static StringFormat format;
        static Layout()
        {
            format = new StringFormat(StringFormatFlags.NoWrap);
            format.LineAlignment = StringAlignment.Center;
            format.Alignment = StringAlignment.Center;
            format.Trimming = StringTrimming.None;
        }

        public void Paint(Rectangle bounds, LayoutPaintArgs args)
        {
            // Text strip along the bottom, 2 px in: bounds (0,0,100,80) with a 12 px font give
            // (2,66,96,12).
            var rectText = new Rectangle(bounds.Left + 2, bounds.Bottom - args.Font.Height - 2,
                bounds.Width - 4, args.Font.Height);

            Rectangle rectDisp;
            // With text, the drawing area stops above the strip: the same bounds give (5,5,89,61)
            // with text and (5,5,89,69) without.
            if (args.DrawText)
                rectDisp = new Rectangle(bounds.Left + 5, bounds.Top + 5,
                    bounds.Width - 11, bounds.Height - rectText.Height - 7);
            else
                rectDisp = new Rectangle(bounds.Left + 5, bounds.Top + 5,
                    bounds.Width - 11, bounds.Height - 11);

            root.PaintLayout(rectDisp, args);
            if (args.DrawText)
                args.Gfx.DrawString(name, args.Font, args.ForeBrush, rectText, format);
        }

        //comparer
        #region
        public int CompareTo(Layout other)
        {
            // Fewer leaves sort first; equal counts fall back to a culture-sensitive comparison of
            // names.
            int leafCmp = this.leafCount.CompareTo(other.leafCount);
            if (leafCmp != 0)
                return leafCmp;

            return this.name.CompareTo(other.name);
        }
        #endregion

        public override string ToString() {
            // 4 leaves named "Quad" give "004 Quad".
            return leafCount.ToString("000") + " " + name;
        }
    }

    class ScenarioSettings
    {
        /// <summary>
        /// Only the requested state: ScenarioPlayer.Enabled still forces false without layouts or
        /// rules.
        /// </summary>
        public bool enabled;
        public List<Layout> Layouts;
        public List<RuleSettings> Rules;
        public ScenarioSettings()
        {
            Layouts = new List<Layout>();
            Rules = new List<RuleSettings>();
        }

        public static ScenarioSettings LoadFromXml(XmlNode xmlIn)
        {
            var newSettings = new ScenarioSettings();

            // Expects the parent of the Scenario element; without one, the result is empty and
            // disabled.
            xmlIn = xmlIn["Scenario"];
            if (xmlIn != null)
            {
                newSettings.enabled = XmlHelper.LoadElementBool(xmlIn, "Enabled", false);

                // Only direct Layout and Rule children are read, in document order.
                foreach (XmlNode xn in xmlIn.SelectNodes("child::Layout"))
                {
                    newSettings.Layouts.Add(Layout.LoadFromXml(xn));
                }

                foreach (XmlNode xn in xmlIn.SelectNodes("child::Rule"))
                {
                    newSettings.Rules.Add(RuleSettings.LoadFromXml(xn));
                }
            }

            return newSettings;
        }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Scenario");

            XmlHelper.AddElement(xmlOut, "Enabled", enabled);

            foreach (var l in Layouts)
            {
                l.SaveToXml(xmlOut);
            }

            foreach (var r in Rules)
            {
                r.SaveToXml(xmlOut);
            }

            xmlOut.WriteEndElement();
        }
    }

    internal class ScenarioPlayer : IDisposable
    {
        bool enabled;
        /// <summary>
        /// Ticks of the previous advance; only rules that fired after it activate a layout.
        /// </summary>
        long /*DateTime*/ timePrev;

        List<Rule> rules;
        List<Layout> layouts;
        CamView view;
        private ScenarioLog logger;
        TwoPassProvider provider;

        public List<Rule> Rules { get { return rules; } }
        public event Action RulesCollectionChanged;

        public ScenarioPlayer(CamView view, qualelia.Client.View.IViewHost host)
        {
            timePrev = 0;
            enabled = false;
            rules = new List<Rule>();
            layouts = new List<Layout>();
            this.view = view;
            logger = new ScenarioLog();
            provider = new TwoPassProvider(host);
        }

        public bool Enableable { get { return layouts.Count > 0 && rules.Count > 0; } }
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                // Setting true without layouts or rules stores false, and the flag is not
                // rechecked when they change later.
                enabled = Enableable && value;
            }
        }

        public TwoPassProvider Provider { get { return provider; } }
        public ScenarioLog Logger { get { return logger; } }

        public Layout GetLayout(string name)
        {
            // First layout whose name is ordinally equal, or null.
            return layouts.Find(l => l.Name == name);
        }

        public void ShowLog()
        {
            logger.ShowDialog(view.Host, view.FindForm(), CreateSettings());
        }

        public void AdvanceTime(long/*DateTime*/ timeRef)
        {
            // A fresh Rule is the baseline, so a rule is picked only if its LastFired is later
            // than a new rule's. Because the test is a strict <, the earliest of equal firings
            // wins.
            var lastFiredRule = new Rule();
            foreach (var r in rules)
            {
                r.AdvanceTime(timeRef, logger);
                if (lastFiredRule.LastFired < r.LastFired)
                    lastFiredRule = r;
            }

            //active client using scenario
            if (enabled)
            {
                //we fired
                if (timePrev < lastFiredRule.LastFired.Ticks)
                    view.Activate(lastFiredRule);//activate the layout
            }

            // Updated even while disabled, so enabling later does not replay older firings.
            timePrev = timeRef;
        }

        public void AdvanceTime(qualelia.Client.View.AdvanceInfo[] advanceInfos)
        {
            // As above, each channel read up to the time of its own provider; the latest of those
            // times is the one later firings are compared with.
            var lastFiredRule = new Rule();
            foreach (var r in rules)
            {
                r.AdvanceTime(advanceInfos, logger);
                if (lastFiredRule.LastFired < r.LastFired)
                    lastFiredRule = r;
            }

            if (enabled)
            {
                if (timePrev < lastFiredRule.LastFired.Ticks)
                    view.Activate(lastFiredRule);
            }

            // Null or empty input leaves timePrev unchanged; times 100 and 250 make it 250.
            if (advanceInfos != null && advanceInfos.Length > 0)
                timePrev = advanceInfos.Max(info => info.AdvanceTime);
        }

        public ScenarioSettings CreateSettings()
        {
            var s = new ScenarioSettings();

            s.enabled = Enabled;
            foreach (var l in layouts)
            {
                // Clones keep the snapshot and the live layouts independent; ApplySettings clones
                // again on the way in.
                s.Layouts.Add(l.Clone());
            }

            for (int i = 0; i < rules.Count; ++i)
            {
                RuleSettings rs = rules[i].CreateSettings(i);
                s.Rules.Add(rs);
            }

            return s;
        }
        public void ApplySettings(ScenarioSettings s)
        {
            layouts.Clear();
            foreach (var l in s.Layouts)
                layouts.Add(l.Clone());

            var oldRules = new List<Rule>(rules);
            rules.Clear();
            int maxId = 0;
            // One past the highest incoming Id: Ids 0, 3 and 1 give 4.
            foreach (var rs in s.Rules)
                maxId = Math.Max(maxId, rs.Id + 1);

            // All rule changes and disposals happen between StartReferenceChange and
            // StopReferenceChange on the provider.
            provider.StartReferenceChange();
            
            for (int i = 0; i < s.Rules.Count; ++i)
            {
                // Rules are matched by Id before renumbering. A matched rule is removed, so
                // whatever is left in oldRules afterwards was dropped.
                Rule rule = oldRules.Find(r => r.Id == s.Rules[i].Id);
                if (rule == null)
                    rule = new Rule();
                else
                    oldRules.Remove(rule);

                // Writes into the caller's settings: with maxId 4 the rules get Ids 4, 5 and
                // onward, all above every incoming Id.
                s.Rules[i].Id = maxId + i;

                rule.ApplySettings(this, s.Rules[i]);
                rules.Add(rule);
            }

            foreach (var r in oldRules)
                r.Dispose(provider);  
            
            provider.StopReferenceChange();

            // Set through the property, so new settings without layouts or rules leave the player
            // disabled.
            Enabled = s.enabled;

            // Raised only after the rules and Enabled are in place.
            if(RulesCollectionChanged != null)
                RulesCollectionChanged();
        }

        public void Dispose()
        {
            if (provider != null)
            {
                provider.StartReferenceChange();
                // Rules are disposed inside the same provider bracket that ApplySettings uses, and
                // afterwards both lists are emptied.
                foreach (var r in rules)
                    r.Dispose(provider);
                provider.StopReferenceChange();
            }

            rules.Clear();
            layouts.Clear();
        }
    }
}
