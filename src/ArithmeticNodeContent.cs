/*
 * Computes an integer sum or difference of two int inputs for a node graph, with the operation
 * kept in one enum field. InitializePorts builds the return port and the left and right input
 * ports and registers them on nodeRef. GetValue later pulls both inputs through those ports, so
 * InitializePorts must have run first. ToDict and LoadFromDict add the operation, stored as an int
 * under "ariType", to the base dictionary.
 */
using System.Collections.Generic;
    public class ArithmeticNodeContent : GraphNodeContent {
        private ReturnPort _returnPort;
        private ParameterPort _leftInputPort;
        private ParameterPort _rightInputPort;

        private ArithmeticType _arithmeticType;

        public ArithmeticNodeContent() : base() { }
        public ArithmeticNodeContent(ArithmeticType ariType) : base() { _arithmeticType = ariType; }

        public ArithmeticType arithmeticType { get { return _arithmeticType; } set { _arithmeticType = value; } }

        public override GraphNodePort next {
            get { return null; }
        }

        public override string GetPainterType() { return "ArithmeticNodeContentPainter"; }


        public override Dictionary<string, object> ToDict() {
            Dictionary<string, object> d = base.ToDict();
            d.Add("ariType", (int)_arithmeticType);
            return d;
        }
        protected override void LoadFromDict(Dictionary<string, object> dict) {
            base.LoadFromDict(dict);
            // Unboxing with (int) needs the stored value to be a boxed int; a boxed long or a
            // missing key throws.
            _arithmeticType = (ArithmeticType)(int)dict["ariType"];
        }

        public override UnityEngine.Vector2 nodeSize {
            get { return new UnityEngine.Vector2(120, 100f); }
        }

        public override object GetValue() {
            int i = 0;
            // Left is pulled before right; for example 7 and 3 give 10 for Sum and 4 for
            // Difference, and any other enum value leaves the result at 0.
            switch (_arithmeticType) {
                case ArithmeticType.Sum: i = (int)_leftInputPort.PullValue() + (int)_rightInputPort.PullValue(); break;
                case ArithmeticType.Difference: i = (int)_leftInputPort.PullValue() - (int)_rightInputPort.PullValue(); break;

            }
            return i;
        }

        public static string CompareTypeToString(ArithmeticType t) {
            string s = string.Empty;
            switch (t) {
                case ArithmeticType.Sum: s = "+"; break;
                case ArithmeticType.Difference: s = "--"; break;

            }
            return s;
        }
        public override void InitializePorts() {
            // The return port sits just outside the right edge near the bottom, at (124, 90) for
            // the 120 by 100 node.
            _returnPort = new ReturnPort(nodeRef, "Return", new UnityEngine.Vector2(nodeSize.x + 4, nodeSize.y - 10), typeof(int));
            _leftInputPort = new ParameterPort(nodeRef, "LeftInput", new UnityEngine.Vector2(-4, 50), typeof(int));
            _rightInputPort = new ParameterPort(nodeRef, "RightInput", new UnityEngine.Vector2(nodeSize.x + 4, 50), typeof(int));

            nodeRef.RegisterPort(_returnPort);
            nodeRef.RegisterPort(_leftInputPort);
            nodeRef.RegisterPort(_rightInputPort);
        }
    }
