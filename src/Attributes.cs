/*
 * Declares attributes that can be placed on methods. They run no logic and only store the values
 * given to their constructors, such as a category, a width, display names, choice labels, or a
 * parameter class name with constructor arguments. The ones that allow multiple uses each take a
 * parameter name, so one instance is written per parameter.
 */
using UnityEngine;
using System;

/// <summary>
/// AttributeUsage limits each of these to methods; Inherited=true lets lookups that ask for
/// inherited attributes find them on overriding methods.
/// </summary>
[AttributeUsage( AttributeTargets.Method, Inherited=true, AllowMultiple=false )]
public class AlwaysActiveAttribute : System.Attribute{
	public AlwaysActiveAttribute(){ }		
}
[AttributeUsage( AttributeTargets.Method, Inherited=true, AllowMultiple=false )]
public class CommandCategoryAttribute: System.Attribute{
	public readonly string category;
	public CommandCategoryAttribute(string cat){ category = cat; }
}
[AttributeUsage( AttributeTargets.Method, Inherited=true, AllowMultiple=false )]
public class DepricatedAttribute: System.Attribute{
	public DepricatedAttribute(){ }		
}
[AttributeUsage( AttributeTargets.Method, Inherited=true, AllowMultiple=false )]
public class DisableCopiesAttribute: System.Attribute{
	public DisableCopiesAttribute(){ }		
}
[AttributeUsage( AttributeTargets.Method, Inherited=true, AllowMultiple=false )]
public class HideDefaultNextNodeAttribute: System.Attribute{
	public HideDefaultNextNodeAttribute(){}		
}
[AttributeUsage( AttributeTargets.Method, Inherited=true, AllowMultiple=false )]
public class HideNextLastPortsAttribute: System.Attribute{
	public HideNextLastPortsAttribute(){}		
}
[AttributeUsage( AttributeTargets.Method, Inherited=true, AllowMultiple=true )]
public class HideParamPortAttribute: System.Attribute{
	string _paramName=string.Empty;
	public HideParamPortAttribute(string param){ _paramName = param; }
	public string paramName{ get{ return _paramName; } }
}
[AttributeUsage( AttributeTargets.Method, Inherited=true, AllowMultiple=false )]
public class MultipleChoiceNodeAttribute: System.Attribute{
	string[] _choices;
	/// <summary>
	/// With no arguments, choices is an empty array and choiceCount is 0.
	/// </summary>
	public MultipleChoiceNodeAttribute(params string[] choiceNames){ _choices = choiceNames; }
	public string[] choices{ get{ return _choices; } }
	public int choiceCount{ get{ return _choices.Length; } }
}
[AttributeUsage( AttributeTargets.Method, Inherited=true, AllowMultiple=false )]
public class NodeWidthAttribute: System.Attribute{
	int _width=200;
	/// <summary>
	/// The constructor always overwrites the 200 default, so that value never shows through.
	/// </summary>
	public NodeWidthAttribute( int w ){ _width = w; }
	public int width{ get{ return _width; } }
}
/// <summary>
/// Inherited is not set here, so it takes the AttributeUsage default of true, like the others.
/// </summary>
[AttributeUsage( AttributeTargets.Method, AllowMultiple=true )]
public class ParamDisplayNameAttribute: System.Attribute{
	string _paramName=string.Empty;
	string _niceName=string.Empty;
	public ParamDisplayNameAttribute(string param, string nice){
		_paramName = param; _niceName = nice;
	}
	public string paramName{ get{ return _paramName; } }
	public string niceName{ get{ return _niceName; } }
}
[AttributeUsage( AttributeTargets.Method, Inherited=true, AllowMultiple=true )]
public class ParameterClassTypeAttribute: System.Attribute{
	string _paramName = string.Empty;
	string _parameterClassTypeName=string.Empty;
	object[] _ctorParams=new object[0];
	/// <summary>
	/// Arguments after the class name are kept as an object array, which is empty when none are
	/// given.
	/// </summary>
	public ParameterClassTypeAttribute(string parameter, string parameterClassName, params object[] ctorParams ){ 
		_paramName = parameter;
		_parameterClassTypeName = parameterClassName;
		_ctorParams = ctorParams;
	}
	public string paramName{ get{ return _paramName; } }
	/// <summary>
	/// Looks up the type name as given, then again inside VelveZo.NightScript; null if neither
	/// exists.
	/// </summary>
	public Type parameterClassType{ get{
			// Type.GetType with a name that is not assembly-qualified searches only the calling
			// assembly and the core library.
			Type t = Type.GetType( _parameterClassTypeName );
			if( t == null ){ t = Type.GetType("VelveZo.NightScript."+_parameterClassTypeName);	}
			return t;
		} }
	public object[] constructorParams{ get{ return _ctorParams; } }	
}
[AttributeUsage( AttributeTargets.Method, Inherited=true, AllowMultiple=false )]
public class VariableChoiceNodeAttribute: System.Attribute{
	public float yBase=32f;
	public float yInterval=18f;
	public string listParameterName = string.Empty;
	/// <summary>
	/// The constructor always replaces the 32 and 18 field defaults, and the public fields can
	/// still be changed after construction.
	/// </summary>
	public VariableChoiceNodeAttribute( string paramName, float yStart, float interval ){
		listParameterName = paramName;
		yBase = yStart; yInterval = interval;
	}
}
