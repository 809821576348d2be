/*
 * Evaluates AND, OR, XOR or NOT over boolean inputs and returns the result through a bool return
 * port. The operation type decides at InitializePorts time whether a right input port is created.
 * It must therefore be set, by the constructor or the property, before ports are built; changing
 * it afterwards does not add or remove that port. ToDict and LoadFromDict keep the operation as an
 * int under "opType".
 */
using System.Collections.Generic;
    public class BooleanOpNodeContent : GraphNodeContent {
        private ReturnPort _returnPort;
        private ParameterPort _leftInputPort;
        private ParameterPort _rightInputPort;

        private BooleanOperationType _operationType;

        public BooleanOpNodeContent() : base() { }
        public BooleanOpNodeContent(BooleanOperationType opType)
            : base() { _operationType = opType; }

        public BooleanOperationType operationType { get { return _operationType; } set { _operationType = value; } }

        public override GraphNodePort next {
            get { return null; }
        }

        public override string GetPainterType() { return "BooleanOpNodeContentPainter"; }


        public override Dictionary<string, object> ToDict() {
            Dictionary<string, object> d = base.ToDict();
            d.Add("opType", (int)_operationType);
            return d;
        }
        protected override void LoadFromDict(Dictionary<string, object> dict) {
            base.LoadFromDict(dict);
            // The stored value must be a boxed int for this unboxing cast to succeed.
            _operationType = (BooleanOperationType)(int)dict["opType"];
        }

        public override UnityEngine.Vector2 nodeSize {
            get { return new UnityEngine.Vector2(74f, 56f); }
        }

        public override object GetValue() {
            bool b = false;
            switch (_operationType) {
                // && and || short-circuit, so the right input is pulled only when the left value
                // does not settle the result; XOR always pulls both.
                case BooleanOperationType.And: b = (bool)_leftInputPort.PullValue() && (bool)_rightInputPort.PullValue(); break;
                case BooleanOperationType.Or: b = (bool)_leftInputPort.PullValue() || (bool)_rightInputPort.PullValue(); break;
                case BooleanOperationType.Xor: b = (bool)_leftInputPort.PullValue() ^ (bool)_rightInputPort.PullValue(); break;
                // NOT reads only the left input, since no right port is created for it.
                case BooleanOperationType.Not: b = !(bool)_leftInputPort.PullValue() ; break;

            }
            return b;
        }

        public static string CompareTypeToString(BooleanOperationType t) {
            string s = string.Empty;
            switch (t) {
                case BooleanOperationType.And: s = "AND"; break;
                case BooleanOperationType.Or: s = "OR"; break;
                case BooleanOperationType.Xor: s = "XOR"; break;
                case BooleanOperationType.Not: s = "NOT"; break;

            }
            return s;
        }
        public override void InitializePorts() {
            // For the 74 by 56 node the return port lands at (78, 36), just past the right edge.
            _returnPort = new ReturnPort(nodeRef, "Return", new UnityEngine.Vector2(nodeSize.x + 4, nodeSize.y-20), typeof(bool));
            _leftInputPort = new ParameterPort(nodeRef, "LeftInput", new UnityEngine.Vector2(-4, 20), typeof(bool));

            nodeRef.RegisterPort(_returnPort);
            nodeRef.RegisterPort(_leftInputPort);
            if (operationType != BooleanOperationType.Not) {
                _rightInputPort = new ParameterPort(nodeRef, "RightInput", new UnityEngine.Vector2(-4, 46), typeof(bool));
                nodeRef.RegisterPort(_rightInputPort);
            }
        }
    }
