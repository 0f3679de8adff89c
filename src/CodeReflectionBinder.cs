/*
 * Scans an assembly for classes carrying the Bind attribute and registers each one in a Zenject
 * container if the attribute's scene bits overlap the given mask. BindType maps the source choice
 * to a from-binder, then applies scope, optional constructor arguments and eager creation.
 * Prefab-resource bindings finish inside their own branch; the other sources share the tail.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Zenject;

public class CodeReflectionBinder {
	public static void BindAssembly(Assembly assembly, DiContainer container, short scenemask) {
		foreach (Type type in assembly.GetTypes()) {
			var bind = type.GetCustomAttributes(typeof(Bind), true).FirstOrDefault() as Bind;
			// Selection is a bitwise overlap. Scene 3 (main and menu) with mask 2 gives 3 & 2 = 2,
			// so it binds. Scene 4 with mask 2 gives 0, so it is skipped.
			if (bind != null && (bind.scene & scenemask) != 0) {
				BindType(container, type, bind);
			}
		}
	}

	private static void BindType(DiContainer container, Type type, Bind bind) {
		ScopeArgConditionCopyNonLazyBinder s = null;

		switch (bind.bindFrom) {
			case Bind.From.New:
				s = container.Bind(type).FromNew();
				break;
			case Bind.From.NewComponentOnNewGameObject:
				s = container.Bind(type).FromNewComponentOnNewGameObject();
				break;
			case Bind.From.ComponentInHierarchy:
				// The generic Bind<T> is found by reflection because FromComponentInHierarchy is
				// called on the typed ConcreteIdBinderGeneric<T>. Single throws unless exactly one
				// generic Bind method exists.
				var methods = container.GetType().GetMethods();
				var genericMethods = methods.Where(m => m.Name == "Bind" && m.IsGenericMethod);

				var method = genericMethods.Single().MakeGenericMethod(type);
				var obj = method.Invoke(container, null);

				var binderType = typeof(ConcreteIdBinderGeneric<>).MakeGenericType(type);
				var fromComponentInHierarchy = binderType.GetMethod("FromComponentInHierarchy");

				// Passes no predicate, and true to include inactive objects in the search.
				s = fromComponentInHierarchy.Invoke(obj, new object[] { null, true }) as ScopeArgConditionCopyNonLazyBinder;
				break;
			case Bind.From.PrefabInstance:
				// Only Component and ScriptableObject subclasses are handled here. Each sub-branch
				// applies scope and laziness itself and leaves s null.
				if (type.IsSubclassOf(typeof(Component))) {
					var fromBinder = container.Bind(type)
						.FromComponentInNewPrefabResource(bind.resource);

					ConditionCopyNonLazyBinder sa = null;
					switch (bind.bindAs) {
						case Bind.As.Single:
							sa = fromBinder.AsSingle();
							break;
						case Bind.As.Cached:
							sa = fromBinder.AsCached();
							break;
						case Bind.As.Transient:
							sa = fromBinder.AsTransient();
							break;
						default:
							throw new NotImplementedException("bindAs: " + bind.bindAs);
					}
					if (!bind.bindLazy)
						sa.NonLazy();
				} else if (type.IsSubclassOf(typeof(ScriptableObject))) {
					var sc = container.Bind(type)
						.FromScriptableObjectResource(bind.resource);
					ConditionCopyNonLazyBinder sa = null;

					switch (bind.bindAs) {
						case Bind.As.Single:
							sa = sc.AsSingle();
							break;
						case Bind.As.Cached:
							sa = sc.AsCached();
							break;
						case Bind.As.Transient:
							sa = sc.AsTransient();
							break;
						default:
							throw new NotImplementedException("bindAs: " + bind.bindAs);
					}
					if (!bind.bindLazy)
						sa.NonLazy();
				} else
					throw new NotImplementedException("type: " + type);
				break;
			default:
				throw new NotImplementedException("bindFrom: " + bind.bindFrom);
		}

		// s is null only after the prefab path, whose binding is already complete.
		if (s != null) {
			ArgConditionCopyNonLazyBinder af = null;
			switch (bind.bindAs) {
				case Bind.As.Single:
					af = s.AsSingle();
					break;
				case Bind.As.Cached:
					af = s.AsCached();
					break;
				case Bind.As.Transient:
					af = s.AsTransient();
					break;
				default:
					throw new NotImplementedException("bindFrom: " + bind.bindFrom);
			}

			// When arguments exist, NonLazy is applied to the binder returned by WithArguments.
			if (bind.arguments != null) {
				var convar = af.WithArguments(bind.arguments);
				if (!bind.bindLazy)
					convar.NonLazy();
			} else {
				if (!bind.bindLazy)
					af.NonLazy();
			}
		}
	}
}
