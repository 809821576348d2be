/*
 * Runs one command node of a Script as a coroutine hosted on that script's MonoBehaviour. Run
 * loads the node's parameters, shares the thread's metadata with them and starts RunCoroutine,
 * which executes the command. An IEnumerator result runs as a nested coroutine and is reported to
 * FlipperGameManager while it lasts; any other result goes to the node's return port. When the
 * command ends, onThreadComplete lets the script continue from GetNext.
 */
using UnityEngine;
using System.Collections;

namespace VelveZo.NightScript {
	public class ScriptThread {

        private Script _scriptRef;
        private ScriptCommandNodeContent _nodeContentRef;
        private bool _isRunning;
        /// <summary>
        /// Stop and SoftStop clear this flag, and while it is false, parallel triggers from the
        /// command are ignored.
        /// </summary>
        private bool _isContinuing;

        protected ScriptThreadMetaData _metaData;

        public delegate void ThreadDelegate(ScriptThread thread);
        public event ThreadDelegate onThreadComplete;

        private Coroutine _coroutine;
        private Coroutine _commandCoroutine;

        public ScriptThread (Script script, ScriptCommandNodeContent nodeContent) {
            _scriptRef = script;
            _nodeContentRef = nodeContent;
            _metaData = new ScriptThreadMetaData(this);
            _metaData.onParallelThreadTrigger += OnParallelThreadTrigger;
        }

        public bool isRunning { get { return _isRunning; } }
        public Script scriptRef { get { return _scriptRef; } }
        public ScriptCommandNodeContent nodeContentRef { get { return _nodeContentRef; } }

        private void OnParallelThreadTrigger (string parallelID) {
            if (_isContinuing) {
                // The script walks on from the matching parallel port while this command keeps
                // running.
                _scriptRef.RunParallelNode(_nodeContentRef.GetParallelPort(parallelID));
            }
        }

        #region Run and Stop
        
        public void Run () {
            // Each Run reloads the parameters and executes the command from its start, including
            // runs from Script.Resume.
            _nodeContentRef.LoadParameters();
            _nodeContentRef.command.UpdateMetaDataRef(_metaData);
            _metaData.TriggerResume();
            _isRunning = true;
            _isContinuing = true;
            // StartCoroutine runs RunCoroutine up to its first yield at once, so a command that
            // returns no IEnumerator completes and raises onThreadComplete before Run returns.
            _coroutine = _scriptRef.StartCoroutine(RunCoroutine());
        }
        
        public GraphNodePort GetNext () {
            if (_metaData.HasMetaData<string>("choicePath")) {
                // A "choicePath" value of "A" selects port "Next_A". Without it, the plain "Next"
                // port is used.
                return nodeContentRef.nodeRef.GetPort("Next_" + _metaData.GetMetaData<string>("choicePath"));
            }

            return nodeContentRef.nodeRef.GetPort("Next");
        }

        public void Stop () {
            _isContinuing = false;
            _metaData.TriggerCancel(false);
            // Once its coroutine is stopped, RunCoroutine never reaches the completion event, so
            // the owner must discard the thread itself.
            if (_coroutine != null) _scriptRef.StopCoroutine(_coroutine);
            // Undoes the SetScriptState call made when the nested coroutine started.
            if (_commandCoroutine != null) { _scriptRef.StopCoroutine(_commandCoroutine); _commandCoroutine = null; if (FlipperGameManager.main != null) FlipperGameManager.main.RemoveScriptState(scriptRef, nodeContentRef.nodeRef.id); }
        }

        public void SoftStop () {
            _isContinuing = false;
            // Only flags cancellation through the metadata. The coroutine keeps going and still
            // raises onThreadComplete when the command ends.
            _metaData.TriggerCancel(true);
        }

        #endregion
        
        private IEnumerator RunCoroutine () {
            object returnVal = _nodeContentRef.command.Execute();
            if (returnVal != null && returnVal is System.Collections.IEnumerator) {
                if (FlipperGameManager.main != null) FlipperGameManager.main.SetScriptState(scriptRef, nodeContentRef.nodeRef.id);
                var cr = _commandCoroutine = _scriptRef.StartCoroutine((System.Collections.IEnumerator)returnVal);
                // Waits for the command's own coroutine to end before the thread reports
                // completion.
                yield return cr;
                _commandCoroutine = null;
                if (FlipperGameManager.main != null) FlipperGameManager.main.RemoveScriptState(scriptRef, nodeContentRef.nodeRef.id);
            }
            else if (_nodeContentRef.returnPort != null) {
                _nodeContentRef.returnPort.SetStoredValue(returnVal);
            }
            _isRunning = false;
            if (onThreadComplete != null) onThreadComplete(this);
        }
        
	}
}
