/*
 * Creates a text mesh from a font in the collection and pushes the inspector settings onto it.
 * Each setter stores its value and, when the tk2dTextMesh component exists, copies it there, so
 * the setters also serve for changes at run time.
 */
using System;
using UnityEngine;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;


public class TextMeshObserver : BaseObserver
{
	public string text;
	public string fontName;
	public TextAnchor anchor;
	public int maxChars;
	public float lineSpacing;
	public float spacing;
	public bool kerning;
	
	public override void StartEvent()
	{
		// No callback is used, so the rendered flag is set at once and base.StartEvent runs last.
		var textMesh = ResourceManager.Instance.SetTextMesh(gameObject, collectionName, fontName, spriteScaleRatio, null);
		ResourceManager.SetSortingLayer(gameObject, sortingName, sortingOrder);
		
		SetColor(color);
		SetAnchor(anchor);
		SetText(text);
		SetMaxchars(maxChars);
		SetLineSpacing(lineSpacing);
		SetKerning(kerning);
		
		isRendered = true;
		base.StartEvent();
	}
	
	public void SetText(String text)
	{
		this.text = text;
		
		// Without the component, the setter only updates the field.
		tk2dTextMesh tk2dText = GetComponent<tk2dTextMesh>();
		if ( tk2dText != null )
		{
			tk2dText.text = text;
		}
	}
	
	public void SetKerning(bool kerning)
	{
		this.kerning = kerning;
		
		tk2dTextMesh tk2dText = GetComponent<tk2dTextMesh>();
		if ( tk2dText != null )
		{
			tk2dText.kerning = kerning;
		}
	}
	
	public void SetColor(Color color)
	{
		this.color = color;
		
		tk2dTextMesh tk2dText = GetComponent<tk2dTextMesh>();
		if ( tk2dText != null )
		{
			tk2dText.color = color;
		}
	}
	
	public void SetMaxchars(int maxChars)
	{
		this.maxChars = maxChars;
		
		tk2dTextMesh tk2dText = GetComponent<tk2dTextMesh>();
		if ( tk2dText != null )
		{
			tk2dText.maxChars = maxChars;
		}
	}
	
	public void SetLineSpacing(float lineSpacing)
	{
		this.lineSpacing = lineSpacing;
		
		tk2dTextMesh tk2dText = GetComponent<tk2dTextMesh>();
		if ( tk2dText != null )
		{
			tk2dText.LineSpacing = lineSpacing;
		}
	}
	
	public void SetAnchor(TextAnchor anchor)
	{
		tk2dTextMesh tk2dText = GetComponent<tk2dTextMesh>();
		if ( tk2dText != null )
		{
			tk2dText.anchor = anchor;
		}
	}
}
