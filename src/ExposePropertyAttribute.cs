/*
 * Marker attribute that can only be placed on properties; it carries no data.
 */
using UnityEngine;


[System.AttributeUsage(System.AttributeTargets.Property)]
public class ExposePropertyAttribute : System.Attribute{}
