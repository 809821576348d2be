/*
 * Compares two numeric inputs with one of five relations and yields a bool through its return
 * port. GetValue pulls both inputs before the switch, converting each to double and then narrowing
 * it to float, so ints, floats and other convertible values can be mixed. The relation defaults to
 * Equal, and ToDict and LoadFromDict keep it as an int under "compareType". The ports from
 * InitializePorts must exist before GetValue is called.
 */
using System;
using System.Collections.Generic;
    public class ComparisonNodeContent : GraphNodeContent {
        private ReturnPort _returnPort;
        private ParameterPort _leftInputPort;
        private ParameterPort _rightInputPort;

        private ComparisonType _comparisonType = ComparisonType.Equal;

        public ComparisonNodeContent() : base() { }
        public ComparisonNodeContent(ComparisonType compareType)
            : base() { _comparisonType = compareType; }

        public ComparisonType comparisonType { get { return _comparisonType; } set { _comparisonType = value; } }

        public override GraphNodePort next {
            get { return null; }
        }

        public override string GetPainterType() { return "ComparisonNodeContentPainter"; }


        public override Dictionary<string, object> ToDict() {
            Dictionary<string, object> d = base.ToDict();
            d.Add("compareType", (int)_comparisonType);
            return d;
        }
        protected override void LoadFromDict(Dictionary<string, object> dict) {
            base.LoadFromDict(dict);
            // As in the other node contents, the enum is read back by unboxing, so the stored
            // value must be a boxed int.
            _comparisonType = (ComparisonType)(int)dict["compareType"];
        }

        public override UnityEngine.Vector2 nodeSize {
            get { return new UnityEngine.Vector2(100f, 56f); }
        }

        public override object GetValue() {
            bool b = false;
            float left = (float)Convert.ToDouble( _leftInputPort.PullValue() );
            float right = (float)Convert.ToDouble( _rightInputPort.PullValue() );
            switch (_comparisonType) {
                // Equality is an exact float comparison, so values that differ only beyond float
                // precision compare equal, while small rounding differences compare unequal.
                case ComparisonType.Equal: b = left == right; break;
                case ComparisonType.Greater: b = left > right; break;
                case ComparisonType.GreaterEqual: b = left >= right; break;
                case ComparisonType.Less: b = left < right; break;
                case ComparisonType.LessEqual: b = left <= right; break;

            }
            return b;
        }

        public static string CompareTypeToString(ComparisonType t) {
            string s = string.Empty;
            switch (t) {
                case ComparisonType.Equal: s = "="; break;
                case ComparisonType.Greater: s = ">"; break;
                case ComparisonType.GreaterEqual: s = ">="; break;
                case ComparisonType.Less: s = "<"; break;
                case ComparisonType.LessEqual: s = "<="; break;

            }
            return s;
        }
        public override void InitializePorts() {
            // The return port sits at (104, 46) for the 100 by 56 node.
            _returnPort = new ReturnPort(nodeRef, "Return", new UnityEngine.Vector2(nodeSize.x + 4, nodeSize.y-10), typeof(bool));
            _leftInputPort = new ParameterPort(nodeRef, "LeftInput", new UnityEngine.Vector2(-4, 24), typeof(float));
            // The right input sits on the right edge at x 104, as in ArithmeticNodeContent, not on
            // the left as in BooleanOpNodeContent.
            _rightInputPort = new ParameterPort(nodeRef, "RightInput", new UnityEngine.Vector2(nodeSize.x + 4, 24), typeof(float));

            nodeRef.RegisterPort(_returnPort);
            nodeRef.RegisterPort(_leftInputPort);
            nodeRef.RegisterPort(_rightInputPort);
        }
    }
