/*
 * Two empty marker attributes for fields, derived from PropertyAttribute so that a property drawer
 * can target each kind of scene reference.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class SceneReferenceAttribute : PropertyAttribute
{
}

[AttributeUsage(AttributeTargets.Field)]
public class SceneObjectReferenceAttribute : PropertyAttribute
{
}
