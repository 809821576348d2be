/*
 * A field-only marker attribute, used once per field, that carries no data.
 */
using UnityEngine;

[System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = false)]
public class CharacterReferenceAttribute : PropertyAttribute
{
	public CharacterReferenceAttribute()
	{
	}
}
