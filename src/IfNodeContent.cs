    /// <summary>
    /// Branches on a bool input: next returns the true or the false Next port depending on that
    /// input, and GetValue returns the same bool. InitializePorts must run first, since both read
    /// the input port it creates.
    /// </summary>
    public class IfNodeContent : GraphNodeContent {
        private ParameterPort _inputPort;
        private LastPort _lastPort;
        private NextPort _ifTruePort;
        private NextPort _ifFalsePort;

        public IfNodeContent() { }

        /// <summary>
        /// Each read pulls the input again; a null pull counts as false, while a non-null value
        /// that is not a bool throws on the cast.
        /// </summary>
        public bool isTrue { get { object v = _inputPort.PullValue(); if (v != null) { return (bool)v; } return false; } }
        public override GraphNodePort next {
            get { if (isTrue) { return _ifTruePort; } else { return _ifFalsePort; } }
        }
        public override string GetPainterType() { return "IfNodeContentPainter"; }

        public override object GetValue() {
            return isTrue;
        }

        public override UnityEngine.Vector2 nodeSize {
            get { return new UnityEngine.Vector2(80f, 64f); }
        }
        public override void InitializePorts() {
            _inputPort = new ParameterPort(nodeRef, "Input", new UnityEngine.Vector2(-4.0f, 40.0f), typeof(bool));
            // Last sits above Input on the left edge, and the true and false ports stack on the
            // right edge at y 30 and 50.
            _lastPort = new LastPort(nodeRef, "Last", new UnityEngine.Vector2(-4.0f, 8.0f));
            _ifTruePort = new NextPort(nodeRef, "NextIfTrue", new UnityEngine.Vector2(nodeSize.x +4f, 30.0f));
            _ifFalsePort = new NextPort(nodeRef, "NextIfFalse", new UnityEngine.Vector2(nodeSize.x +4f, 50.0f));
            nodeRef.RegisterPort(_inputPort);
            nodeRef.RegisterPort(_lastPort);
            nodeRef.RegisterPort(_ifTruePort);
            nodeRef.RegisterPort(_ifFalsePort);
        }

    }
