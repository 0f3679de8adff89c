/*
 * Lazily gives each ObjectType a color and a solid material built from it, and caches both.
 * GetMaterial goes through GetColor, so a type's material uses that type's cached color.
 */
using Zenject;
using UnityEngine;
using System.Collections.Generic;

[Bind(Bind.From.New,Bind.As.Single,true)]
public class InventoryColorRepo {
	/// <summary>
	/// Static, so the hue counter is shared by every instance and keeps advancing across them.
	/// </summary>
	private static float value;

	Dictionary<ObjectType, Color> Colors = new Dictionary<ObjectType, Color>();
	Dictionary<ObjectType, Material> Materials = new Dictionary<ObjectType, Material>();

	public Material GetMaterial(ObjectType type) {
		if(!Materials.ContainsKey(type))
			Materials.Add(type,NewMaterial(GetColor(type)));
		return Materials[type];
	}
	public Color GetColor(ObjectType type) {
		if(!Colors.ContainsKey(type))
			Colors.Add(type, NewColor());
		return  Colors[type];
	}

	private Color NewColor() { 
		// Each new type moves the hue up by 0.15, so the first type requested gets hue 0.15, the
		// second 0.30, and so on.
		return Util.FromHSVA(value += 0.15f, 0.8f, 0.8f, 0.75f) ;
	}

	private Material NewMaterial(Color color){
		var shader = Shader.Find("Chart/Canvas/Solid");
		var mat = new Material(shader);
		mat.color = color;
		return mat;
	}
}
