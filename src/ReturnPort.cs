/*
 * An output port that passes its node content's value to parameter ports. IsConnectionValidTo
 * decides by type which parameter ports it may link to, and the icon and connection colour follow
 * the return type. GetValue either reads the node content afresh or returns a value held from
 * SetStoredValue.
 */
using UnityEngine;
using System.Collections;

public class ReturnPort : GraphNodePort {

	private System.Type _returnType;
	private object _storedReturnValue;
	private bool _store;

	public ReturnPort(GraphNode node, string portName, Vector2 offst, System.Type retType) : base(node, portName, offst) {
		_returnType = retType;
		// DBNull.Value marks "no value yet", so a null can still be held as a real result and
		// GetValue can tell the two apart.
		_storedReturnValue = System.DBNull.Value;
	}

	public System.Type returnType { get { return _returnType; } }

	public override Vector2 size { get { return new Vector2(20, 20); } }
	
	public override string icon {
		get {
			// Checks run in order and the first match wins. Object here is UnityEngine.Object, and
			// a type that matches none falls back to the base icon.
			if (typeof(string).IsAssignableFrom(_returnType)) return "output_string.psd";
			if (typeof(int).IsAssignableFrom(_returnType)) return "output_int.psd";
			if (typeof(float).IsAssignableFrom(_returnType)) return "output_float.psd";
			if (typeof(bool).IsAssignableFrom(_returnType)) return "output_bool.psd";
			if (typeof(Object).IsAssignableFrom(_returnType)) return "output_object.psd";
			if (typeof(IList).IsAssignableFrom(_returnType)) return "output_list.psd";
			if (typeof(System.Enum).IsAssignableFrom(_returnType)) return "output_enum.psd";
			return base.icon;
		}
	}

	public override bool IsConnectionValidTo (GraphNodePort port) {
		if (typeof(ParameterPort).IsAssignableFrom(port.GetType())) {
			// An int output may feed a float parameter even though float is not assignable from
			// int.
			if (((ParameterPort)port).parameterType == typeof(float) && _returnType == typeof(int)) return true; // Conversion!
			if (typeof(Object).IsAssignableFrom(_returnType)) {
				if (((ParameterPort)port).parameterType.IsAssignableFrom(_returnType)) return true;
				// Any Component output may link to any Component parameter, even one of an
				// unrelated component type. GetConnectionColor marks these links orange.
				if (typeof(Component).IsAssignableFrom(_returnType) && typeof(Component).IsAssignableFrom(((ParameterPort)port).parameterType)) return true;
			}
			if (((ParameterPort)port).parameterType.IsAssignableFrom(_returnType)) return true;
		}
		return false;
	}

	public override Color GetConnectionColor (int i) {
		// If connection is valid but will attempt a conversion, color it mismatchColor
		if (i < connectionCount && typeof(Object).IsAssignableFrom(_returnType) && !((ParameterPort)GetConnection(i)).parameterType.IsAssignableFrom(_returnType)) return new Color(1.0f, 0.65f, 0.0f, 1.0f);
		return base.GetConnectionColor (i);
	}

	public override Texture GetConnectionIcon (int i) {
		return base.GetConnectionIcon (i);
	}

	public object GetValue () {
		// The node content is evaluated again on every call unless _store is set and a value is
		// already held. With _store set, the first read or a SetStoredValue call fixes the result.
		if (_storedReturnValue == System.DBNull.Value || !_store) _storedReturnValue = selfNode.content.GetValue();
		return _storedReturnValue;
	}

	public void SetStoredValue (object val) {
		_storedReturnValue = val;
	}

}
