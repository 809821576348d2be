/*
 * Holds a typed list built by reflection and moves it to and from a JSON-ready dictionary. The
 * constructor and LoadValueFromDict both fill a fresh List<elementType>. ToDict writes Unity
 * objects as ids from the object reference, and ItemFromJSON turns those ids back into objects and
 * numbers back into the element type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace VelveZo.NightScript {
	/// <summary>
	/// A parameter holding a List&lt;elementType&gt;, the list type the command takes. Unity objects
	/// in it are saved as ids in the object reference.
	/// </summary>
	public class ListParameter : Parameter {

		private Type _elementType;

		public ListParameter (string paramName, IList list, Type elementType) : base(paramName) {
			// A null element type falls back to object, so rawValueType becomes List<object>.
			_elementType = elementType != null ? elementType : typeof(object);
			var values = NewList();
			if (list != null) {
				foreach (var item in list) values.Add(item);
			}
			_value = values;
		}

		public override Type rawValueType { get { return typeof(List<>).MakeGenericType(_elementType); } }

		public override Dictionary<string, object> ToDict () {
			var dict = base.ToDict();
			var items = new List<object>();
			foreach (var item in (IList)_value) {
				if (typeof(UnityEngine.Object).IsAssignableFrom(_elementType)) {
					// Without an object reference each object is written as -1, which loads back
					// as null.
					items.Add(_objectRef != null ? _objectRef.AddObjectReference((UnityEngine.Object)item) : -1);
				}
				else items.Add(item);
			}
			dict["value"] = items;
			return dict;
		}

		protected override void LoadValueFromDict (Dictionary<string, object> data) {
			var values = NewList();
			var items = data["value"] as IList;
			if (items != null) {
				foreach (var item in items) values.Add(ItemFromJSON(item));
			}
			_value = values;
		}

		private IList NewList () {
			return (IList)Activator.CreateInstance(rawValueType);
		}

		private object ItemFromJSON (object item) {
			if (typeof(UnityEngine.Object).IsAssignableFrom(_elementType)) {
				var obj = item != null && _objectRef != null ? _objectRef.GetObjectReference(Convert.ToInt32(item, CultureInfo.InvariantCulture)) : null;
				// An unknown id, or an object of another type, gives null rather than an item the
				// typed list would reject.
				return obj != null && _elementType.IsAssignableFrom(obj.GetType()) ? obj : null;
			}
			if (item == null || _elementType.IsInstanceOfType(item)) return item;
			if (_elementType.IsEnum) return Enum.ToObject(_elementType, Convert.ToInt64(item, CultureInfo.InvariantCulture));
			// Numbers come back from JSON as int or float.
			return Convert.ChangeType(item, _elementType, CultureInfo.InvariantCulture);
		}
	}
}
