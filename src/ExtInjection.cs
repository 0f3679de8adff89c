using System.Runtime.CompilerServices;
using UnityEngine;
using Zenject;

public static class ExtInjection {
	/// <summary>
	/// This must be assigned before either extension is called. Both use whichever container was
	/// set last.
	/// </summary>
	public static DiContainer activeContainer;

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static T AddComponentInject<T>(this GameObject go) where T : Component {
		return activeContainer.InstantiateComponent<T>(go);
	}

	/// <summary>
	/// The arguments fill the constructor parameters of their types; the rest are injected.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static T InstantiateParams<T>(this DiContainer container, params object[] args) {
		return container.Instantiate<T>(args);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static void Inject(this object go) {
		activeContainer.Inject(go);
	}
}
