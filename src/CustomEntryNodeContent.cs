/*
 * Entry node that keeps a free string key, saved under "entryKey" alongside the base dictionary,
 * and offers a single Next port where flow starts.
 */
using System.Collections.Generic;
    public class CustomEntryNodeContent : GraphNodeContent {
        public string entryKey = string.Empty;

        public CustomEntryNodeContent()
            : base() { }

        public override string GetPainterType() { return "CustomEntryNodeContentPainter"; }

        public override UnityEngine.Vector2 nodeSize {
            get { return new UnityEngine.Vector2(260, 60f); }
        }

        protected override void LoadFromDict(Dictionary<string, object> dict) {
            base.LoadFromDict(dict);
            // A missing key throws, and a non-string value fails the cast.
            entryKey = (string)dict["entryKey"];
        }
        public override Dictionary<string, object> ToDict() {
            Dictionary<string, object> d = base.ToDict();
            d.Add("entryKey", entryKey);
            return d;
        }

        public override void InitializePorts() {
            // The Next port sits at (264, 8), just past the right edge of the 260-wide node.
            nodeRef.RegisterPort(new NextPort(nodeRef, "Next", new UnityEngine.Vector2(nodeSize.x + 4, 8)));
        }

    }
