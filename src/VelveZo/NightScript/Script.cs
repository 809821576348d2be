/*
 * Runs a node graph as a script. Execution starts at an entry node and walks "next" ports
 * depth-first, turning each active command node into a ScriptThread; when a thread completes, the
 * walk continues from that thread's next port. A state machine (Idle, Running, Paused, Cancelling)
 * guards starting, stopping and the finish check, and the script ends, firing onComplete, only
 * when it holds no threads and no nodes are mid-walk. Scripts sit in a static table under an
 * eight-digit ID and in a static list while running, and each run registers with the optional
 * channel. Running state can be saved as a list of command node IDs and restarted with
 * RunFromState.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace VelveZo.NightScript {

    public class Script : Triggerable {

        #region Core Properties

        [HideInInspector]
        public SerializableGraph graph = new SerializableGraph(); // allows for cyclical reference

        [SerializeField]
        [HideInInspector]
        private LocalSerializedObjectReference _serializedObjectRef;

        [SerializeField]
        private int scriptID = -1;

        public ScriptChannel channel; // The channel this script runs on

        [HideInInspector]
        public Rect currentCameraPos = Rect.MinMaxRect(0, 0, 0, 0);

        [HideInInspector]
        [SerializeField]
        private int entryNodeID = -1;

        /// <summary>
        /// When set, Awake uses the prefab's graph at play time and editOnPrefabOnly reports true.
        /// </summary>
        public Script referenceScriptPrefab;

        #endregion

        #region Run-time  Properties

        private List<ScriptThread> _currentThreads = new List<ScriptThread>(); // In non-sequence-locked scripts, a command can run more than once simultaneously
        /// <summary>
        /// Threads loaded during a walk wait here until RunLoadedThreads starts them, so the
        /// threads from one port all start after that port's walk ends.
        /// </summary>
        private Queue<ScriptThread> _threadQueue = new Queue<ScriptThread>();
        /// <summary>
        /// Holds nodes that have been reached but not yet executed in ProgressFromPort. While it is
        /// non-empty, TryFinishScript can't end the script mid-walk.
        /// </summary>
        private List<GraphNode> _nodeQueue = new List<GraphNode>();
        private ScriptState _scriptState;

        #endregion

        #region Options

        public bool allowMultipleCalls; // Whether or not calling Run() on a script that is already running works
        public bool debug;

        #endregion

        public Script () {
            graph.SetReferenceObject(this);
        }

        #region Static Fields
        
        private static Dictionary<int, Script> _allScripts = new Dictionary<int, Script>();
        /// <summary>
        /// Returns a copy, so callers can iterate while scripts start or finish.
        /// </summary>
        public static List<Script> runningScripts { get { return new List<Script>(_runningScripts); } }
        private static List<Script> _runningScripts = new List<Script>();

        #endregion

        public List<ScriptThread> currentThreads { get { return _currentThreads; } }
        public LocalSerializedObjectReference serializedObjects {
            get {
                if (_serializedObjectRef == null) _serializedObjectRef = new LocalSerializedObjectReference();
                return _serializedObjectRef;
            }
        }
        /// <summary>
        /// Paused does not count as busy. A paused script can be started again, which clears its
        /// threads, and ScriptChannel.Update drops it from its list.
        /// </summary>
        public override bool isBusy { get { return _scriptState == ScriptState.Running || _scriptState == ScriptState.Cancelling; } }
        public bool isCancelling { get { return _scriptState == ScriptState.Cancelling; } }
        /// <summary>
        /// Requires the exact EntryNodeContent type, so a subclass does not count.
        /// </summary>
        public bool hasEntryNode { get { return entryNodeID >= 0 && graph.GetNode(entryNodeID) != null && typeof(EntryNodeContent) == graph.GetNode(entryNodeID).content.GetType(); } }
        public bool editOnPrefabOnly { get { return referenceScriptPrefab != null; } }
        public int id { get { return scriptID; } }

        public EntryNodeContent entryNodeContent {
            get {
                var c = graph.GetNode(entryNodeID);
                if (c != null) return (EntryNodeContent)c.content;
                return null;
            }
        }
        public GraphNode entryNode {
            get {
                if (entryNodeContent != null) return entryNodeContent.nodeRef;
                return null;
            }
        }

        public event MessageDelegate onStarted;
        public event MessageDelegate onComplete;

        #region Unity Messages

        private void Awake () {
            if (referenceScriptPrefab != null && Application.isPlaying) graph = referenceScriptPrefab.graph; // this is pretty hacky but it's sort of a hail mary so the player can load a custom graph from another script if the scene object is a prefab
            AssignID();
            // A duplicate ID is only logged and the first script keeps the slot. OnDestroy removes
            // an entry only if it belongs to the script being destroyed.
            if (_allScripts.ContainsKey(scriptID)) {
                Debug.LogError("Already contains " + scriptID + ": " + _allScripts[scriptID].name + " (this is " + gameObject.name + ")", gameObject);
            }
            else _allScripts.Add(scriptID, this);
        }

        private void OnDestroy () {
            if (GetScript(scriptID) == this) _allScripts.Remove(scriptID);
        }

        private void OnValidate () {
            AssignID();
        }

        private void Reset () {
            AssignID();
        }

        #endregion

        #region Public Methods
        
        public void ReAssignID () {
            // Random.Range with ints excludes the upper bound, so IDs fall between 10000000 and
            // 99999998.
            scriptID = UnityEngine.Random.Range(10000000, 99999999);
            Debug.Log("Reassigned " + name + " as " + scriptID);
        }

        public void AssignID () {
            // Only IDs below eight digits, such as the default -1, are replaced, so an existing ID
            // survives OnValidate and Reset.
            if (scriptID < 10000000) scriptID = UnityEngine.Random.Range(10000000, 99999999);
        }

        public static Script GetScript (int id) {
            if (_allScripts.ContainsKey(id)) return _allScripts[id];
            return null;
        }

        public int GetID () {
            if (scriptID < 0) AssignID();
            return scriptID;
        }

        // Ensures we have an entry node to start our script with
        public void CreateEntryNode () {
            if (!hasEntryNode) {
                var entryContent = new EntryNodeContent();
                var node = new GraphNode(graph, entryContent);
                node.position = new Vector2(20f, 20f);
                entryNodeID = node.id;
                graph.AddNode(node);
            }
        }

        public bool RunFromEntryPoint (string entryKey) {
            foreach (GraphNode node in graph) {
                // The first custom entry node with the key wins. True is returned once it is
                // found, even if RunFromNode then refuses because the script is busy.
                if (typeof(CustomEntryNodeContent).IsAssignableFrom(node.content.GetType()) && ((CustomEntryNodeContent)node.content).entryKey == entryKey) {
                    RunFromNode(node);
                    return true;
                }
            }
            return false;
        }

        public bool RunFromTriggerType (TriggerState type) {
            foreach (GraphNode node in graph) {
                // entryType is stored as an int and compared with the enum's numeric value.
                if (typeof(OnTriggerTypeEntryNodeContent).IsAssignableFrom(node.content.GetType()) && ((OnTriggerTypeEntryNodeContent)node.content).entryType == (int)type) {
                    RunFromNode(node);
                    return true;
                }
            }
            return false;
        }
        
        public void Run () {
            RunFromNode(entryNode);
        }

        // Returns a comma separated list of the running command node ids
        public string SaveState () {
            var state = string.Empty;
            foreach (var t in _currentThreads) {
                // Writes each id followed by a comma, e.g. "12,40,". Every thread still in
                // _currentThreads is written, running or paused.
                state += t.nodeContentRef.nodeRef.id + ",";
            }
            return state;
        }

        // Pass in a string from SaveState to run the program from the saved state
        public void RunFromState (string scriptState) {
            // Each ID restarts execution at that node through RunFromNodeInternal, which skips the
            // busy check, so several IDs resume as parallel branches. IDs of zero or less are
            // skipped.
            string[] ids = scriptState.Split(new char[] { ',' });
            foreach (var idText in ids) {
                int nodeId = 0;
                if (int.TryParse(idText, out nodeId)) {
                    if (nodeId > 0) {
                        var node = graph.GetNode(nodeId);
                        if (node != null) RunFromNodeInternal(node);
                        else Debug.Log("Could not find node with id '" + nodeId + "'.");
                    }
                }
                else Debug.LogError("Could not parse node!");
            }
        }

        private void RunFromNode (GraphNode node) {
            if (node == null) {
                Debug.LogError("Tried to run a script with a null node! " + gameObject.name, gameObject);
                return;
            }
            // With allowMultipleCalls set, a busy script starts another branch alongside its
            // current threads instead of refusing.
            if (isBusy && !allowMultipleCalls) {
                Debug.LogError("Tried to run a script that was already running! " + gameObject.name, gameObject);
                return;
            }

            RunFromNodeInternal(node);
        }

        /// <summary>
        /// Works like RunFromNode but looks the node up by ID and skips the busy check. It reports
        /// false only for an unknown ID.
        /// </summary>
        public bool RunParallelFromNode (int nodeID) {
            var node = graph.GetNode(nodeID);
            if (node == null) {
                Debug.LogError("Tried to run a script from an invalid node! " + gameObject.name, gameObject);
                return false;
            }
            RunFromNodeInternal(node);
            return true;
        }

        private void RunFromNodeInternal (GraphNode node) {
            // Each run registers with the channel so the channel can stop or pause this script.
            // Threads left from an earlier paused or soft-stopped run are discarded only when the
            // script isn't busy, so a parallel start keeps live threads.
            RegisterOnChannel();

            // Get rid of dead threads
            if (!isBusy) _currentThreads.Clear();

            _scriptState = ScriptState.Running;

            if (!_runningScripts.Contains(this)) _runningScripts.Add(this);

            if (onStarted != null) onStarted();
            // The event fires before the first node runs. ExecuteNode walks the graph and loads
            // threads, and RunLoadedThreads then starts any that are still queued.
            ExecuteNode(node);
            RunLoadedThreads();
        }

        public void Stop (bool soft = true) {
            // Cancelling still counts as busy, so after a soft stop the script stays busy until
            // its threads finish and TryFinishScript moves it to Idle.
            _scriptState = ScriptState.Cancelling;
            if (_runningScripts.Contains(this)) _runningScripts.Remove(this);
            if (debug) Debug.Log("stopping script " + gameObject.name);
            // Soft-stopped threads stay in the list and report completion later. OnThreadFinished
            // then drops them without moving on, because the state isn't Running.
            if (soft) {
                foreach (var t in _currentThreads) {
                    t.SoftStop();
                }
            }
            else {
                foreach (var t in _currentThreads) {
                    t.Stop();
                }
                // Hard-stopped threads never raise onThreadComplete, so they are cleared here and
                // the script can finish straight away below.
                _currentThreads.Clear();
            }
            _nodeQueue.Clear();
            TryFinishScript();
        }

        public void Pause (bool soft = true) {
            // Only a running script can pause. A soft pause leaves threads running, and
            // OnThreadFinished keeps any thread that completes meanwhile, so SaveState still lists
            // it and Resume runs its command again.
            if (_scriptState == ScriptState.Running) {
                _scriptState = ScriptState.Paused;
                if (!soft) {
                    foreach (var t in _currentThreads) { // Hard pause all threads
                        t.Stop();
                    }
                }
            }
        }

        public void Resume () {
            if (_scriptState == ScriptState.Paused) {
                _scriptState = ScriptState.Running;
                if (!_runningScripts.Contains(this)) _runningScripts.Add(this);
                RegisterOnChannel();
                // The copy is needed because a thread whose command returns no IEnumerator
                // completes inside Run. OnThreadFinished then removes it from _currentThreads,
                // which would disturb iteration over that list. Every listed thread restarts its
                // command from the beginning.
                var threads = _currentThreads.ToArray();
                for (int i = 0; i < threads.Length; i++) {
                    if (threads[i] != null) threads[i].Run();
                }
            }
        }

        #endregion

        private void RegisterOnChannel () {
            if (channel != null) channel.RegisterScript(this);
        }

        protected override void OnTriggered (TriggerState state) {
            // Falls back to Run only for Entered, and only when no trigger-type entry node
            // matches.
            if (!RunFromTriggerType(state)) {
                if (state == TriggerState.Entered) Run(); // backwards compatability
            }
        }
        
        private void ExecuteNode (GraphNode node) {
            if (debug) Debug.Log("EXECUTING: " + node.content.GetType() + " " + node.id + " " + (node.content.GetType().IsAssignableFrom(typeof(ScriptCommandNodeContent)) ? ((ScriptCommandNodeContent)node.content).commandName : string.Empty));
            // Entry nodes, inactive command nodes and other nodes pass straight on to their next
            // port. An active command node only loads a thread, which RunLoadedThreads starts
            // later.
            if (node.content.GetType() == typeof(EntryNodeContent)) ProgressFromPort(node.content.next);
            else if (node.content.GetType() == typeof(ScriptCommandNodeContent)) {
                if (((ScriptCommandNodeContent)node.content).active) {
                    LoadThread((ScriptCommandNodeContent)node.content);
                }
                else ProgressFromPort(node.content.next);
            }
            else if (node != null) ProgressFromPort(node.content.next);
            else TryFinishScript();

            // Ends the script only if nothing is pending, for example after a walk that loaded no
            // threads and left no queued nodes.
            TryFinishScript();
        }

        private void ProgressFromPort (GraphNodePort port) {
            if (port == null) return;
            if (debug) Debug.Log("Progressing from port: " + port.name + " from " + port.selfNode.content.GetType() + "  connections: " + port.connectionCount);
            // All targets are queued before any is executed, so a TryFinishScript call inside the
            // recursion sees a non-empty queue. For example, with two links the second target
            // stays queued while the first branch runs, and the script can't end between them.
            for (int i = 0; i < port.connectionCount; i++) {
                _nodeQueue.Add(port.GetConnection(i).selfNode);
            }
            for (int i = 0; i < port.connectionCount; i++) {
                ExecuteNode(port.GetConnection(i).selfNode);
                _nodeQueue.Remove(port.GetConnection(i).selfNode);
            }
            // Starts the threads loaded by every branch of this port together once the walk is
            // done.
            RunLoadedThreads();
        }

        public void RunParallelNode (NextPort port) {
            ProgressFromPort(port);
        }

        private void LoadThread (ScriptCommandNodeContent content) {
            if (debug) Debug.Log("loading thread on " + gameObject.name + ": " + content.commandName);
            var thread = new ScriptThread(this, content);
            thread.onThreadComplete += OnThreadFinished;
            // Adding the thread at load time keeps the script unfinished between loading and
            // running.
            _currentThreads.Add(thread);
            _threadQueue.Enqueue(thread);
        }

        private void RunLoadedThreads () {
            // A thread may finish inside Run and start further walks that queue more threads, and
            // the loop keeps draining until the queue is empty.
            while (_threadQueue.Count > 0) {
                if (debug) Debug.Log("RUNNING thread on " + gameObject.name + ": " +_threadQueue.Peek().nodeContentRef.commandName);
                var t = _threadQueue.Dequeue();
                t.Run();
            }
            TryFinishScript();
        }

        private void OnThreadFinished (ScriptThread thread) {
            // Kind of hacky to stop an ending thread to save a state midway through a sequence lock
            if (_scriptState != ScriptState.Paused) {
                _currentThreads.Remove(thread);
                if (debug) Debug.Log("thead finished on " + gameObject.name + ": " + thread.nodeContentRef.commandName +"  CURRENT THREADS: " + _currentThreads.Count);
                thread.onThreadComplete -= OnThreadFinished;
                // Only a running script moves on to the next node. While cancelling, finished
                // threads are just dropped until none remain.
                if (_scriptState == ScriptState.Running) ProgressFromPort(thread.GetNext());
                TryFinishScript();
            }
        }

        private void TryFinishScript () {
            // Finish when all threads complete and node queue is empty
            if (_currentThreads.Count == 0 && _nodeQueue.Count == 0 && _scriptState != ScriptState.Paused && _scriptState != ScriptState.Idle) {
                // onComplete fires on each move into Idle. A Paused or already Idle script never
                // finishes here.
                _scriptState = ScriptState.Idle;
                if (_runningScripts.Contains(this)) _runningScripts.Remove(this);
                if (debug) Debug.Log("successfully finished script " + gameObject.name);
                if (onComplete != null) onComplete();
            }
        } 
        
    }
}
