using UnityEngine;
using System;
using System.Collections.Generic;

namespace VelveZo.NightScript {
	/// <summary>
	/// The Unity objects that a Script's graph refers to, kept with the Script as parallel lists of
	/// objects and ids (as CameraRig keeps its own), so that the graph's JSON can name them by id.
	/// </summary>
	[Serializable]
	public class LocalSerializedObjectReference : IUnityObjectReference {

		[SerializeField]
		private List<UnityEngine.Object> _objectRefList = new List<UnityEngine.Object>();

		[SerializeField]
		private List<int> _objectRefIDs = new List<int>();

		public LocalSerializedObjectReference () { }

		/// <summary>
		/// The object saved under id; null for an unknown id.
		/// </summary>
		public UnityEngine.Object GetObjectReference (int id) {
			int index = _objectRefIDs.IndexOf(id);
			if (index >= 0 && index < _objectRefList.Count) return _objectRefList[index];
			return null;
		}

		/// <summary>
		/// The id of obj, added with a new id when it is not listed yet. Null gives -1.
		/// </summary>
		public int AddObjectReference (UnityEngine.Object obj) {
			if (obj == null) return -1;
			int index = _objectRefList.IndexOf(obj);
			if (index < 0) {
				_objectRefList.Add(obj);
				_objectRefIDs.Add(GetNewID());
				index = _objectRefList.Count - 1;
			}
			return _objectRefIDs[index];
		}

		private int GetNewID () {
			// Ids run from 1 to 999998, so 0 and -1 are never issued.
			int id = UnityEngine.Random.Range(1, 999999);
			while (_objectRefIDs.Contains(id)) id = UnityEngine.Random.Range(1, 999999);
			return id;
		}
	}
}
