/*
 * Registers transient bindings whose values are computed from the object being injected, mostly
 * from its object type.
 */
using UnityEngine;
using Zenject;

internal static class ObjectTypeDependencies {
	public static void Bind(DiContainer Container) {
		// ObjectType binding
		Container.Bind<ObjectType>().FromMethod(
			e => (e.ObjectInstance as MonoBehaviour).GetObjectType()).AsTransient()
			.When(e => e.ObjectInstance is MonoBehaviour && e.MemberName == "objectType");

		// ModelInfo binding
		Container.Bind<ModelInfo>().FromMethod(
			e => {
				var objtype = (e.ObjectInstance as MonoBehaviour).GetObjectType();
				return objtype.modelInfo;
			}).AsTransient().When(e =>
				e.ObjectInstance is MonoBehaviour);

		// Baseinfo containter types
		Container.Bind<BaseInfo>().FromMethod(
			e => (e.ObjectInstance as MonoBehaviour).GetObjectType().baseInfo).AsTransient()
			.When(e => e.ObjectInstance is MonoBehaviour);

		Container.Bind<VoxelModel>().FromMethod(
			e => { return Container.Instantiate<VoxelModel>().Init((e.ObjectInstance as MonoBehaviour)?.gameObject); }).AsTransient();

		// The injection target must be a Component, because its transform is copied.
		Container.Bind<NavMeshUtil>().FromMethod(c => new NavMeshUtil() {
				transform = (c.ObjectInstance as Component).transform })
					.AsTransient();

		// The field's member name is the name of the scene object looked up.
		Container.Bind<GameObject>().FromMethod(
			x => GameObject.Find(x.MemberName)).AsTransient();
	}
}
