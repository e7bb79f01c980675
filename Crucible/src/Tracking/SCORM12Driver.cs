using UnityEngine;

using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System;

using Crucible.Integration;

namespace Crucible.Tracking
{
    public class SCORM12Driver : Driver
    {
        /// <summary>
        /// Runs once per process, before the first driver is built, so the SCORM12_* script
        /// functions exist before any instance calls them.
        /// </summary>
        static SCORM12Driver()
        {
            WebAdapter.RunScriptFromResource("CrucibleRuntime.Resources.Tracking.SCORM12-API-ancient.js");
        }

        // We need a wrapper Unity monobehavior to serve as the webplayer target for SendMessage.
        public SCORM12Driver()
        {
            // The hidden object is where browser callbacks land, so InitializeFields and
            // SCORMUnavailable can only reach this driver through it.
            GameObject go = new GameObject("SCORM12ComponentWrapper");
            go.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector;
            SCORM12ComponentWrapper wrapper = go.AddComponent<SCORM12ComponentWrapper>();
            wrapper.Driver = this;
        }

        public override void Commit()
        {
            // Session time
            uint timetotal = (uint)TotalTime;
            // Whole hours first, then the remainder is cut down to minutes and seconds. For
            // example, 3725 seconds gives 0001:02:05.
            uint timehrs = (timetotal - (timetotal % 3600)) / 3600;
            timetotal = timetotal % 3600;
            uint timemins = (timetotal - (timetotal % 60)) / 60;
            timetotal = timetotal % 60;
            uint timesecs = timetotal;

            // Hours are padded to four digits and minutes and seconds to two, which is the
            // HHHH:MM:SS form of SCORM 1.2 session time.
            SCORMData.Fields["cmi.core.session_time"] = String.Format("{0:0000}:{1:00}:{2:00}", timehrs, timemins, timesecs);

            // Score
            SCORMData.Fields["cmi.core.score.min"] = "0";
            // The raw score is reported on a 0 to 100 scale, so Score and PassingScore are
            // expected to use that same scale.
            SCORMData.Fields["cmi.core.score.max"] = "100";
            SCORMData.Fields["cmi.core.score.raw"] = Score.ToString();

            // Completion
            if (!ModuleComplete)
                SCORMData.Fields["cmi.core.lesson_status"] = "incomplete";
            else
            {
                // Pass or fail is only decided once the module is complete. A score equal to
                // PassingScore counts as passed.
                if (Score >= this.PassingScore)
                    SCORMData.Fields["cmi.core.lesson_status"] = "passed";
                else
                    SCORMData.Fields["cmi.core.lesson_status"] = "failed";
            }


            // Stays empty when there is no custom data, so any earlier suspend_data is overwritten
            // with an empty string.
            string suspended = "";

            // Unit score/completion data.
            foreach (KeyValuePair<string, UnitData> unitPair in Units)
            {
                // Unit scores travel as custom data and are read back by InitializeFields under
                // the same "Unit<name>Score" key. An incomplete unit is stored as -1.
                string unitScoreTag = "Unit" + unitPair.Key + "Score";
                string val = unitPair.Value.Complete ? unitPair.Value.Score.ToString() : "-1";
                SetData(unitScoreTag, val);
            }

            // Serialize the custom data into the suspend channel.
            if (Data.Count > 0)
            {
                // Data.Count is checked first because Aggregate without a seed throws on an empty
                // sequence. A key or value that contains U+FDD2 or U+FDD3 would split wrongly on
                // restore.
                suspended = Data
                    .Select(kvp => kvp.Key + "\uFDD3" + kvp.Value) // keys and values are separated by U+FDD3
                    .Aggregate((x, y) => x + "\uFDD2" + y); // pairs are separated by U+FDD2
            }

            // The suspended string itself goes inside the U+FDD0/U+FDD1 record below, so it must
            // not contain those characters either.
            SCORMData.Fields["cmi.suspend_data"] = suspended;
            SCORMData.Fields["cmi.core.exit"] = "suspend"; // We want to be able to come back.

            //
            //=====================================
            // Add interactions here, if necessary
            //=====================================
            //

            // In sorm, interaction objects are added to an array, cmi.interactions.
            // There are fields that denote how many interactions have been added, so we have to do some
            // field manipulation here to correctly add this module's interactions.
            // Interaction types are:
            // "true-false"
            // "choice" (multiple choice)
            // "fill-in"
            // "numeric"
            // "sequencing"
            // "likert" (1.2 only)
            // "matching" (1.2 only)

            Dictionary<InteractionType, string> InteractionTypes = new Dictionary<InteractionType, string>()
            {
                {InteractionType.Unknown, ""},
                {InteractionType.FillIn, "fill-in"},
                {InteractionType.Numeric, "numeric"},
                {InteractionType.Choice, "choice"},
            };

            int interactionCount;
            // New interactions are appended after those the system already holds. A missing or
            // unparsable count starts them at index 0.
            if (!Int32.TryParse(SCORMData.GetField("cmi.interactions._count"), out interactionCount))
                interactionCount = 0;
            foreach (Driver.Interaction i in Interactions)
            {
                string iprefix = "cmi.interactions." + interactionCount;
                SCORMData.Fields[iprefix + ".id"] = i.Id;
                if (i.Type != InteractionType.Unknown)
                {
                    // This lookup throws KeyNotFoundException for any InteractionType that has no
                    // entry in the table above.
                    SCORMData.Fields[iprefix + ".type"] = InteractionTypes[i.Type];
                    SCORMData.Fields[iprefix + ".student_response"] = i.Response;
                }
                SCORMData.Fields[iprefix + ".result"] = (i.Correct ? "correct" : "wrong"); // "neutral" can be used for unknown
                interactionCount++;
            }

            // Serialize all extra data into the core runtime object.
            // We have to pop these in an array here because it's either that, or
            // we flag the interactions field to hide from the data record.
            string customData = "";
            // These fields come from the system and are not sent back. Everything else in
            // SCORMData.Fields, including the ones set above, is.
            string[] readOnlyFields = { "cmi.core.credit", "cmi.core.student_name", "cmi.core.student_id", "cmi.core.entry",
                                          "cmi.core.total_time", "cmi.core.lesson_mode", "cmi.launch_data", "cmi.interactions._count" };

            if (SCORMData.Fields.Count > 0)
            {
                IEnumerable<string> customFields =
                    SCORMData.Fields
                    .Where(p => !readOnlyFields.Contains(p.Key))
                    .Select(kvp => kvp.Key + "\uFDD1" + kvp.Value); // keys and values are separated by U+FDD1
                if (customFields.Count() > 0)
                {
                    // The seeded Aggregate puts a U+FDD0 before every field, including the first,
                    // so the string starts with a separator. The escaping that follows keeps the
                    // text valid inside the single-quoted JavaScript literal built below.
                    customData = customFields // fields are separated by U+FDD0
                      .Aggregate("", (x, y) => x + "\uFDD0" + y)
                      .Replace(@"\", @"\\")
                      .Replace("'", @"\'") // We need to escape quotes for javascript strings
                      .Replace("\r", @"\r")
                      .Replace("\n", @"\n");
                }
            }

            // The escaped string is placed between single quotes in a script call. Without the
            // escaping, a quote or newline in any value would break the script.
            WebAdapter.RunScript(string.Format("SCORM12_Commit('{0}')", customData));
        }

        public override void Terminate()
        {
            WebAdapter.RunScript("SCORM12_Terminate()");
        }

        public override void Close()
        {
            WebAdapter.RunScript("SCORM12_Close()");
        }
    }

    // A component class that allows us to respond to Unity's function messages.
    public class SCORM12ComponentWrapper : MonoBehaviour
    {
        public SCORM12Driver Driver;
        bool ready;

        void Start()
        {
            // Update opens the session on the first frame after Start that has a Driver assigned.
            this.ready = false;
        }

        // Send the open script once the wrapper is ready to accept SendMessages.
        void Update()
        {
            if (!ready && Driver != null)
            {
                ready = true;
                // Opening is deferred until this component is active, so the script's callbacks
                // have a live target.
                WebAdapter.RunScript("SCORM12_Open()");
            }
        }

        /// <summary>
        /// Called by the browser script when no SCORM API is found. It reports OnReady(false)
        /// rather than true.
        /// </summary>
        void SCORMUnavailable()
        {
            if (Driver != null && this.Driver.OnReady != null)
                this.Driver.OnReady(false);
        }

        // This is the only function called by the callback functions in the js driver.
        // It receives a message from the js driver about SCORM's available data.
        // The "InitializeFields" script will also check to see if there's custom data in the suspend_data
        // channel. This is where you'd initialize the Driver's data map.
        public void InitializeFields(string data)
        {
            // Load the read-only fields from SCORM into our field dictionary
            SCORMData.Fields.Clear();
            // Fields are split on U+FDD0 and key from value on U+FDD1. Empty pieces, such as one
            // from a leading separator, are skipped.
            string[] dataFields = data.Split('\uFDD0'); // This is a character we know the js serializer will not use.
            foreach (string fieldpair in dataFields)
            {
                string[] pair = fieldpair.Split('\uFDD1');
                // A piece containing more than one U+FDD1 is not treated as a pair, so it is
                // stored whole as a key with an empty value.
                if (pair.Length == 2)
                {
                    SCORMData.Fields[pair[0]] = pair[1];
                }
                else if (fieldpair.Length > 0)
                {
                    // A read-only field that has no value                    
                    SCORMData.Fields[fieldpair] = "";
                }
            }

            // Parse custom data out
            // Currently, the entire suspend channel could be given over to the web for some kind of course-level
            // tracking, so we're encoding custom data with special characters with our own little serializer.
            string cstr = SCORMData.GetField("cmi.suspend_data");

            // Split pairs by the character U+FDD2.
            string[] cpairs = cstr.Split('\uFDD2');
            // Restores the U+FDD2/U+FDD3 encoding written by Commit. A pair with extra separators
            // becomes a key holding the whole text.
            foreach (string cpair in cpairs)
            {
                //  Split custom fields.
                string[] vals = cpair.Split('\uFDD3');
                if (vals.Length == 2)
                {
                    Driver.SetData(vals[0], vals[1]);
                }
                else if (cpair.Length > 0)
                {
                    // Key with no value
                    Driver.SetData(cpair, "");
                }
            }

            // Set unit information

            foreach (string unitName in Driver.Units.Keys)
            {
                string unitScoreTag = "Unit" + unitName + "Score";
                // The score is read back from the custom data just restored from suspend_data, so
                // this loop must run after the loop above.
                string score = Driver.GetData(unitScoreTag);
                UnitData ud = Driver.Units[unitName];

                // Check to see if driver had anything for unit score.
                if (score.Length > 0)
                {
                    float uscore;
                    // Unparsable text becomes 0 and so marks the unit complete. Only a negative
                    // value, such as the stored -1, marks it incomplete.
                    if (!Single.TryParse(score, out uscore))
                        uscore = 0f;

                    ud.Score = uscore;
                    ud.Complete = (uscore >= 0);
                }
                else
                {
                    // A unit with no saved entry is reset to the incomplete -1 state.
                    ud.Score = -1;
                    ud.Complete = false;
                }
            }

            if (Driver.OnReady != null)
                Driver.OnReady(true);
        }
    }
}
