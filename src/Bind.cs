/*
 * Marks a class for automatic container registration, recording the instance source, scope,
 * laziness, an optional prefab resource path, constructor arguments and a scene bitmask.
 */
using System;
using Zenject;

[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
public sealed class Bind : Attribute {
	public enum From {
		New,
		NewComponentOnNewGameObject,
		PrefabInstance,
		ComponentInHierarchy
	}

	public enum As {
		Single,
		Cached,
		Transient
	}

	/// <summary>
	/// Scene values are bit flags, so a class can target several scenes. SceneAll sets all eight
	/// low bits and matches every single-bit scene.
	/// </summary>
	public const short SceneAll = 255;
	public const short SceneMain = 1;
	public const short SceneMenu = 2;
	public const short SceneWorldMap = 4;
	public const short SceneTest = 8;

	public string resource;
	public From bindFrom;
	public As bindAs;
	public bool bindLazy;
	public object[] arguments;
	public short scene;

	public Bind(From bindFrom = From.New, As bindAs = As.Single, bool lazy = true,
					string prefab = null, object[] arguments = null, short scene = SceneAll) {
		this.bindFrom = bindFrom;
		this.bindAs = bindAs;
		this.bindLazy = lazy;
		this.resource = prefab;
		this.arguments = arguments;
		this.scene = scene;
	}
}
