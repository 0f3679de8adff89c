/*
 * A workshop recipe that Unity serializes as type names and resolves back to ObjectType references
 * after loading.
 */
using System;
using System.Linq;
using UnityEngine;
using Zenject;

[Serializable]
public class Recipe : ISerializationCallbackReceiver
{
    public ObjectType[] inputs;

    public ObjectType output;

    public int buildtime;

    [SerializeField] string _output;

    [SerializeField] string[] _inputs;

    [Inject] ObjectTypeRepo objectTypeRepo;

    public void OnBeforeSerialize()
    {
        _output = output.name;
        _inputs = inputs.NotNull().Select(i => i.name).NotNull().ToArray();
    }

    public void OnAfterDeserialize()
    {
        // Injection must run first because objectTypeRepo is field-injected and needed to resolve
        // the names; any unknown output or input name throws.
        ExtInjection.Inject(this);
        output = objectTypeRepo.Get(_output);
        if (output == null)
            throw new NullReferenceException($"output with name {_output} not found.");
        inputs = _inputs.Select(objectTypeRepo.Get).ToArray();
        foreach (var i in inputs)
            if (i == null)
                throw new NullReferenceException("i");
    }
}
