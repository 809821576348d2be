    /// <summary>
    /// Plain 80 by 40 entry node with no saved data of its own; InitializePorts registers a single
    /// Next port just outside its right edge.
    /// </summary>
    public class EntryNodeContent : GraphNodeContent {

        public EntryNodeContent() :base() { }

        public override string GetPainterType() { return "EntryNodeContentPainter"; }
        public override UnityEngine.Vector2 nodeSize {
            get { return new UnityEngine.Vector2(80f,40f); }
        }

        public override void InitializePorts() {
            nodeRef.RegisterPort(new NextPort(nodeRef, "Next", new UnityEngine.Vector2(nodeSize.x + 4, 8)));
        }
    }
