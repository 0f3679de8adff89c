/*
 * Builds an objective by mapping info type "Load" to class ObjLoad, instantiating it through the
 * container, setting info, then injecting again.
 */
using System;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single)]
public class ObjectiveFactory {
	[Inject]
	DiContainer diContainer;

	public Objective Create(ObjectiveInfo _info) {
		Type type = Type.GetType("Obj" + _info.type);
		var obj = (Objective)diContainer.Instantiate(type);
		obj.info = _info;
		diContainer.Inject(obj);
		return obj;
	}
}
