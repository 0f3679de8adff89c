/*
 * Turns object references into names and back through field pairs: a field x is paired with a
 * field _x that holds its saved form. Serialize fills each _x through the module whose Applicable
 * accepts that pair. Deserialize only queues the restore on DelayedDeserializationBehaviour, so
 * name lookups happen when that queue is executed. Modules are found by reflection in this
 * assembly, built with no-argument constructors, injected, and cached until Clear. GameObjects and
 * Components are stored as game object names resolved through MetaRepository.GoDict; zone lists
 * are resolved through ZoneManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Zenject;

/// <summary>
/// In every method, f.Key is the live field and f.Value its underscore-prefixed partner on the same
/// object o.
/// </summary>
public abstract class AbstractSerializerModule {
    public abstract bool Applicable(KeyValuePair<FieldInfo, FieldInfo> f);
    public abstract void Serialize(KeyValuePair<FieldInfo, FieldInfo> f, object o);
    public abstract void Deserialize(KeyValuePair<FieldInfo, FieldInfo> f, object o);
}

public class SerializerModuleGameObject : AbstractSerializerModule {

    public override bool Applicable(KeyValuePair<FieldInfo, FieldInfo> f) {
        return f.Key.FieldType == typeof(GameObject);
    }

    public override void Serialize(KeyValuePair<FieldInfo, FieldInfo> f, object o) {
        var target = (GameObject)f.Key.GetValue(o);
        // A null reference is stored as an empty string, and an empty or null name leaves the live
        // field untouched on load.
        f.Value.SetValue(o, target != null ? target.name : string.Empty);
    }

    public override void Deserialize(KeyValuePair<FieldInfo, FieldInfo> f, object o) {
        var value = (string)f.Value.GetValue(o);
        if (value != null && value != string.Empty) {
            // A name missing from GoDict is logged and the live field keeps its current value.
            var go = MetaRepository.GoDict.SafeGetByKey(value);
            if (go != null) {
                f.Key.SetValue(o, go);
            }
            else {
                Debug.LogError($"Object of name {value} not found.");
            }
        }
    }
}

public class SerializerModuleComponent : AbstractSerializerModule {
    public override bool Applicable(KeyValuePair<FieldInfo, FieldInfo> f) {
        // IsSubclassOf is strict, so a field declared as Component itself does not match.
        return f.Key.FieldType.IsSubclassOf(typeof(Component));
    }
    public override void Serialize(KeyValuePair<FieldInfo, FieldInfo> f, object o) {
        var target = (Component)f.Key.GetValue(o);
        f.Value.SetValue(o, target != null && target.gameObject != null ? target.gameObject.name : string.Empty);
    }

    public override void Deserialize(KeyValuePair<FieldInfo, FieldInfo> f, object o) {
        var value = (string)f.Value.GetValue(o);
        if (value != null && value != string.Empty) {
            var go = MetaRepository.GoDict.SafeGetByKey(value);
            if (go == null)
                Debug.LogError($"Object of name {value} not found.");
            if (go != null) {
                // GetComponent with the field's type also accepts a component of a derived type.
                var component = go.GetComponent(f.Key.FieldType);
                if (component == null)
                    Debug.LogError($"Object {value} misses desired behavior.");
                if (component != null) {
                    f.Key.SetValue(o, component);
                }
            }
        }
    }
}

public class SerializerModuleComponentList : AbstractSerializerModule {
    public override bool Applicable(KeyValuePair<FieldInfo, FieldInfo> f) {
        var fieldType = f.Key.FieldType;
        // ZoneCC element types are excluded so that SerializerModuleZoneList alone handles them,
        // because Serialize fails when two modules match.
        return fieldType.IsGenericType &&
            fieldType.GetGenericTypeDefinition() == typeof(List<>) &&
            fieldType.GetGenericArguments()[0].IsSubclassOf(typeof(Component)) &&
            !fieldType.GetGenericArguments()[0].IsSubclassOf(typeof(ZoneCC));
    }
    public override void Serialize(KeyValuePair<FieldInfo, FieldInfo> f, object o) {
        var list = (IList)f.Key.GetValue(o);
        var reps = list.Cast<Component>().NotNull().Select(c => c.gameObject).NotNull().Select(go => go.name).NotNull();
        // The partner field must be a List<string>, because Deserialize casts it back to that
        // type.
        f.Value.SetValue(o, reps.ToList());
    }
    public override void Deserialize(KeyValuePair<FieldInfo, FieldInfo> f, object o) {
        var elementsType = f.Key.FieldType.GetGenericArguments()[0];
        var constructor = typeof(List<>).MakeGenericType(elementsType).GetConstructors().First();
        // A new list replaces the live one instead of being merged into it.
        var plainNew = constructor.Invoke(new object[] { }) as IList;
        foreach (var rep in (List<string>)f.Value.GetValue(o)) {
            // Unlike the single-object modules, a missing object or component throws here. The
            // object's remaining fields are skipped, and Execute logs the exception.
            plainNew.Add(Get(elementsType, rep));
        }
        f.Key.SetValue(o, plainNew);
    }

    Component Get(Type type, string rep) {
        if (rep == null)
            throw new NullReferenceException(nameof(rep));
        var go = MetaRepository.GoDict.SafeGetByKey(rep);
        if (go == null)
            throw new Exception($"Object of name {rep} not found.");
        var component = go.GetComponent(type);
        if (component == null)
            throw new Exception($"Object {rep} misses desired behavior.");
        return component;
    }
}

public class SerializerModuleZoneList : AbstractSerializerModule {
    /// <summary>
    /// Filled by the module.Inject() call in GetModules, not by a container that creates the
    /// module.
    /// </summary>
    [Inject] ZoneManager zoneManager;
    public override bool Applicable(KeyValuePair<FieldInfo, FieldInfo> f) {
        var fieldType = f.Key.FieldType;
        return fieldType.IsGenericType &&
            fieldType.GetGenericTypeDefinition() == typeof(List<>) &&
            fieldType.GetGenericArguments()[0].IsSubclassOf(typeof(ZoneCC));
    }
    public override void Serialize(KeyValuePair<FieldInfo, FieldInfo> f, object o) {
        var list = (IList)f.Key.GetValue(o);
        // Each zone is saved under its own name, which Get later looks up through zoneManager.
        var reps = list.Cast<ZoneCC>().NotNull().Select(c => c.name).NotNull();
        f.Value.SetValue(o, reps.ToList());
    }
    public override void Deserialize(KeyValuePair<FieldInfo, FieldInfo> f, object o) {
        var elementsType = f.Key.FieldType.GetGenericArguments()[0];
        var constructor = typeof(List<>).MakeGenericType(elementsType).GetConstructors().First();
        var plainNew = constructor.Invoke(new object[] { }) as IList;
        foreach (var rep in (List<string>)f.Value.GetValue(o)) {
            plainNew.Add(Get(elementsType, rep));
        }
        f.Key.SetValue(o, plainNew);
    }

    Component Get(Type type, string rep) {
        if (rep == null)
            throw new NullReferenceException(nameof(rep));
        var comp = zoneManager.GetByNameNonGeneric(rep);
        if (comp == null)
            throw new Exception($"Zone of name {rep} not found.");
        return comp;
    }
}

public static class ReflectionSerializer {

    /// <summary>
    /// One instance per AbstractSerializerModule subclass in this assembly; null means the list has
    /// not been built yet.
    /// </summary>
    static List<AbstractSerializerModule> _modules;
    public static void Clear() {
        Debug.Log("Purging ReflectionSerializer");
        // The next Serialize or delayed Deserialize builds and injects the modules again.
        _modules = null;
    }

    static List<AbstractSerializerModule> GetModules() {
        if (_modules == null) {
            _modules = typeof(ReflectionSerializer).Assembly
                .GetTypes()
                .Where(t => t.IsSubclassOf(typeof(AbstractSerializerModule)))
                .Select(t => t.GetConstructor(new Type[] { }))
                .Select(c => (AbstractSerializerModule)c.Invoke(new object[] { })).ToList();
            foreach (var module in _modules) {
                module.Inject();
            }
        }
        return _modules;
    }

    public static void Serialize(object o) {
        var fieldsToSerialize = GetFieldsToSerialize(o);
        foreach (var f in fieldsToSerialize) {
            // SingleOrDefault throws if two modules both apply to a field, so Applicable
            // conditions must not overlap. A field that no module handles is left to its owner,
            // as in Deserialize.
            var serializingModule = GetModules().SingleOrDefault(m => m.Applicable(f));
            if (serializingModule != null)
                serializingModule.Serialize(f, o);
        }
    }

    public static void Deserialize(object o) {
        // Nothing on o changes until DelayedDeserializationBehaviour.Execute runs, and the closure
        // keeps o alive until then.
        DelayedDeserializationBehaviour.Schedule(() => DelayedProcessOnDeserialization(o));
    }

    static void DelayedProcessOnDeserialization(object o) {
        var fieldsToSerialize = GetFieldsToSerialize(o);
        foreach (var f in fieldsToSerialize) {
            // FirstOrDefault is used here, while Serialize uses SingleOrDefault, so overlapping
            // modules do not throw on load.
            var deserializingModule = GetModules().FirstOrDefault(m => m.Applicable(f));
            if (deserializingModule != null)
                deserializingModule.Deserialize(f, o);
        }
    }

    

    static Dictionary<FieldInfo, FieldInfo> GetFieldsToSerialize(object o) {
        var type = o.GetType();
        // GetFields does not return private fields declared in base classes, so pairs there go
        // unnoticed.
        var allFields = type.GetFields(
            BindingFlags.Instance |
            BindingFlags.NonPublic).Concat(
            type.GetFields(
                BindingFlags.Instance |
                BindingFlags.Public).ToArray()
            );
        // Fields target and _target give the entry target → _target. A field _x with no field x is
        // skipped.
        var fieldsToSerialize = allFields
            .Where(f=>f.Name.StartsWith("_"))
            .Where(f => allFields.Any(ff => "_" + ff.Name == f.Name))
            .ToDictionary(f => allFields.Single(ff => "_" + ff.Name == f.Name), f=>f);
        return fieldsToSerialize;
    }
}

[System.AttributeUsage(System.AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
public sealed class ReflectionSerializerTarget : System.Attribute {
}
