using System.Collections.Generic;

namespace VelveZo.NightScript {
	/// <summary>
	/// The state of one ScriptThread that its command can see and change: the cancel flag, the
	/// parallel outputs it fires and named values (e.g. "choicePath", which picks the port
	/// "Next_" + value). It lives as long as the thread, so the values survive a hard pause and the
	/// rerun that follows.
	/// </summary>
	public class ScriptThreadMetaData {

		public delegate void ParallelThreadDelegate (string parallelID);

		/// <summary>Raised by TriggerParallelThread; the thread starts the nodes on "Next_" + id.</summary>
		public event ParallelThreadDelegate onParallelThreadTrigger;
		/// <summary>Raised by a hard cancel, so a command can end what it started (a line, a choice).</summary>
		public event MessageDelegate onHardCancelled;

		private ScriptThread _threadRef;
		private bool _isCancelled;
		private Dictionary<string, object> _metaData = new Dictionary<string, object>();

		public ScriptThreadMetaData (ScriptThread thread) {
			_threadRef = thread;
		}

		public ScriptThread threadRef { get { return _threadRef; } }
		public bool isCancelled { get { return _isCancelled; } }

		#region Cancel and Resume

		/// <summary>
		/// Marks the thread cancelled. A soft cancel lets the command end by itself; a hard cancel
		/// also raises onHardCancelled.
		/// </summary>
		public void TriggerCancel (bool soft) {
			_isCancelled = true;
			if (!soft && onHardCancelled != null) onHardCancelled();
		}

		/// <summary>
		/// Clears the cancel flag when the thread runs (again).
		/// </summary>
		public void TriggerResume () {
			_isCancelled = false;
		}

		#endregion

		#region Parallel Threads

		public void TriggerParallelThread (string parallelID) {
			if (onParallelThreadTrigger != null) onParallelThreadTrigger(parallelID);
		}

		/// <summary>
		/// For the outputs of a [VariableChoiceNode] list, which are named by index: "Next_0", "Next_1"…
		/// </summary>
		public void TriggerParallelThread (int parallelIndex) {
			TriggerParallelThread(parallelIndex.ToString());
		}

		#endregion

		#region Meta Data

		/// <summary>
		/// True when key holds a value of type T.
		/// </summary>
		public bool HasMetaData<T> (string key) {
			object value;
			return _metaData.TryGetValue(key, out value) && value is T;
		}

		/// <summary>
		/// The value under key, or default(T) when the key is missing or holds another type.
		/// </summary>
		public T GetMetaData<T> (string key) {
			object value;
			if (_metaData.TryGetValue(key, out value) && value is T) return (T)value;
			return default(T);
		}

		public void SetMetaData<T> (string key, T value) {
			_metaData[key] = value;
		}

		#endregion
	}
}
