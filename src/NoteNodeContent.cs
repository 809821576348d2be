/*
 * Free-text note node for a graph: it holds a string, reports a 200 by 60 size from its field, and
 * has no next port.
 */
using System.Collections.Generic;
    public class NoteNodeContent : GraphNodeContent {
        private UnityEngine.Vector2 _currentNoteSize = new UnityEngine.Vector2(200f, 60f);
        private string _noteString = string.Empty;

        public NoteNodeContent()
            : base() { }
        public override GraphNodePort next {
            get { return null; }
        }
        public override UnityEngine.Vector2 nodeSize {
            get { return _currentNoteSize; }
        }
        public string noteString {
            get { return _noteString; }
            set { _noteString = value; }
        }

        public override string GetPainterType() { return "NoteNodeContentPainter"; }

        /// <summary>
        /// The returned dictionary is built fresh and holds only the note text under "noteString".
        /// </summary>
        public override Dictionary<string, object> ToDict() {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("noteString", _noteString);
            return dict;
        }

        protected override void LoadFromDict(Dictionary<string, object> dict) {
            // A missing key throws, while a null value is accepted as null text.
            _noteString = (string)dict["noteString"];
        }
    }
