/*
 * Represents one scenario rule: a trigger, the layout it targets and one command per layout leaf.
 * On each time step the rule advances its trigger and every command action, then logs one entry
 * per returned date: white for trigger firings and light blue for command firings. CreateSettings
 * snapshots the current state into a RuleSettings. ApplySettings rebuilds the trigger and commands
 * from one and registers channel references through the player's TwoPassProvider; Dispose releases
 * those references.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.velveNor.Properties;

namespace qualelia.View.velveNor
{
    internal class Rule
    {
        private int id;					// Unique ID
        private DateTime lastFired;			// = DateTime.MinValue, when not yet fired
        private Layout layout;				// Layout info of the current rule
        private Trigger trigger;				// Trigger info of the current rule
        private List<Command> commands;			// List of commands

        public string TriggerName { get { if (trigger == null) return string.Empty; return trigger.TriggerName; } }

        public Rule()
        {
            id = -1;
            lastFired = DateTime.MinValue;
            layout = new Layout("");
            trigger = new Trigger();
            commands = new List<Command>();
        }

        #region Properties
        public int Id { get { return id; } }
        public Trigger Trigger { get { return trigger; } }
        public Layout Layout { get { return layout; } }
        public List<Command> Commands { get { return commands; } }
        public DateTime LastFired { get { return lastFired; } }
        #endregion

        /// <summary>
        /// If trigger fires, push the events onto the queue
        /// Called from thread context!
        /// </summary>
        /// <param name="timeRef"></param>
        /// <param name="log"></param>
        public void AdvanceTime(long timeRef, ScenarioLog log)
        {
            // Trigger dates come back in read order, so the last element is the newest firing and
            // becomes LastFired; an empty list leaves LastFired unchanged.
            List<DateTime> dateArray = this.trigger.AdvanceTime(timeRef);
            if (dateArray.Count > 0)
                this.lastFired = dateArray[dateArray.Count - 1];

            for (int i = 0; i < dateArray.Count; i++)
            {
                LogEntry l = new LogEntry(this, dateArray[i], Color.White, Resources.RuleFired);
                log.Log(l);
            }

            foreach (Command command in commands)
            {
                // Each command action advances over the same time reference whether or not the
                // trigger fired in this step, and logs its own dates.
                dateArray = command.Action.AdvanceTime(timeRef);

                for (int i = 0; i < dateArray.Count; i++)
                {
                    LogEntry l = new LogEntry(this, command.Action, dateArray[i], Color.FromArgb(190, 230, 255), Resources.RuleFired);
                    log.Log(l);
                }
            }
        }

        /// <summary>
        /// If trigger fires, push the events onto the queue
        /// Called from thread context!
        /// </summary>
        /// <param name="advanceInfos"></param>
        /// <param name="log"></param>
        public void AdvanceTime(AdvanceInfo[] advanceInfos, ScenarioLog log)
        {
            // Same sequence as the single-timestamp overload, except that the trigger takes its
            // time from the array at its channel's ProviderId.
            List<DateTime> dateArray = this.trigger.AdvanceTime(advanceInfos);
            if (dateArray.Count > 0)
                this.lastFired = dateArray[dateArray.Count - 1];

            for (int i = 0; i < dateArray.Count; i++)
            {
                LogEntry l = new LogEntry(this, dateArray[i], Color.White, Resources.RuleFired);
                log.Log(l);
            }

            foreach (Command command in commands)
            {
                dateArray = command.Action.AdvanceTime(advanceInfos);

                for (int i = 0; i < dateArray.Count; i++)
                {
                    LogEntry l = new LogEntry(this, command.Action, dateArray[i], Color.FromArgb(190, 230, 255), Resources.RuleFired);
                    log.Log(l);
                }
            }
        }

        /// <summary>
        /// return our settings
        /// </summary>
        /// <param name="id">id of this rule</param>
        /// <returns></returns>
        public RuleSettings CreateSettings(int id)
        {
            // Besides building the snapshot, this stores the given id on the rule itself, so
            // numbering rules while saving also renumbers the live rules.
            RuleSettings rs = new RuleSettings(trigger.CreateSettings());
            rs.Id = id;
            this.id = id;
            rs.Layout = (this.layout == null) ? "" : this.layout.Name;
            foreach (Command c in commands)
            {
                rs.Commands.Add(c.CreateSettings());
            }

            return rs;
        }

        public void ApplySettings(ScenarioPlayer player, RuleSettings s)
        {
            this.id = s.Id;
            this.layout = player.GetLayout(s.Layout);
            // The trigger receives a clone, so later edits to the passed settings object don't
            // reach the trigger's live settings.
            this.trigger.ApplySettings(player.Provider, s.Trigger.Clone());

            //match the commands with the number of controls we have
            int i = 0;

            //command available => apply new settings
            while (i < this.commands.Count && i < ((layout == null) ? 0 : layout.LeafCount))
            {
                // This loop and the next leave exactly as many commands as the smaller of
                // layout.LeafCount and s.Commands.Count, and zero when layout is null. Example:
                // with 3 existing commands, 5 leaves and 4 settings, indexes 0 to 2 are reapplied,
                // index 3 is added and nothing is removed; with only 2 leaves, indexes 0 and 1 are
                // reapplied and index 2 is disposed.
                if (i >= s.Commands.Count)
                    break;
                this.commands[i].ApplySettings(player.Provider, s.Commands[i]);
                i++;
            }
            //no command structure avalaible => add new settings
            while (i < ((layout == null) ? 0 : layout.LeafCount) && i < s.Commands.Count)
            {
                Command c = new Command();
                c.ApplySettings(player.Provider, s.Commands[i]);
                commands.Add(c);
                i++;
            }

            //delete the rest of the command structs
            for (int j = commands.Count - 1; j >= i; j--)
            {
                // Removal runs from the end so RemoveAt doesn't shift indexes still to be visited;
                // each removed command first drops its channel references through Dispose.
                commands[j].Dispose(player.Provider);
                commands.RemoveAt(j);
            }
        }

        public override string ToString()
        {
            return trigger.ToString() + " -> " + lastFired.ToString("dd/MM/yyy hh:mm:ss");
        }

        public void Dispose(TwoPassProvider provider)
        {
            // The provider queues these releases, and they take effect when its outermost
            // StopReferenceChange runs.
            this.trigger.Dispose(provider);
            foreach (Command c in commands)
                c.Dispose(provider);
        }
    }
}
