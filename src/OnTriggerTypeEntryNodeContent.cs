/*
 * Entry node whose integer entryType, defaulting to 1, is saved under "entryType" with the base
 * dictionary; it offers one Next port.
 */
using System.Collections.Generic;
using UnityEngine;
    public class OnTriggerTypeEntryNodeContent : GraphNodeContent {
        public int entryType = 1;

        public OnTriggerTypeEntryNodeContent()
            : base() { }

        public override string GetPainterType() { return "OnTriggerTypeNodeContentPainter"; }

        public override UnityEngine.Vector2 nodeSize {
            get { return new UnityEngine.Vector2(200, 60f); }
        }

        protected override void LoadFromDict(Dictionary<string, object> dict) {
            base.LoadFromDict(dict);
            // The value must be a boxed int for the unboxing cast to succeed.
            entryType = (int)dict["entryType"];
        }
        public override Dictionary<string, object> ToDict() {
            Dictionary<string, object> d = base.ToDict();
            d.Add("entryType", entryType);
            return d;
        }

        public override void InitializePorts() {
            // For the 200-wide node the Next port sits at (204, 8).
            nodeRef.RegisterPort(new NextPort(nodeRef, "Next", new UnityEngine.Vector2(nodeSize.x + 4, 8)));
        }

    }
