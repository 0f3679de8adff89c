/*
 * Writes a wiki fragment for every object type into wiki.txt under the path library's directory.
 * Each fragment is an infobox template followed by relation lines from the shared
 * ObjectTypeTextInfo, whose type field it reassigns per exported type.
 */
using UnityEngine;
using System;
using System.Linq;
using Zenject;
using UniRx;

[Bind(Bind.From.New, Bind.As.Single, false, null, null, Bind.SceneMenu)]
public class ObjectTypeWikiExporter
{
    [Inject] PathLibrary pathLibrary;

    [Inject] ObjectTypeRepo typeRepo;

    [Inject] ObjectTypeTextInfo textInfo;

    [Inject] RecipieUtil recipieUtil;

    /// <summary>
    /// Like ObjectTreeExporter, exports a few frames after injection, here every type's wiki text.
    /// </summary>
    [Inject] void Init()
    {
        Observable.TimerFrame(5).SubscribeVoid(() =>
        {
            System.IO.Directory.CreateDirectory(pathLibrary.Directory);
            // CreateDirectory makes sure the folder exists before the write; fragments are joined
            // with an empty separator, relying on each one's trailing newlines.
            System.IO.File.WriteAllText(System.IO.Path.Combine(pathLibrary.Directory, "wiki.txt"), typeRepo.All.Select(ToWikiString).Cat(""));
        });
    }

    /// <summary>
    /// Doubled braces emit literal braces, so a type named axe localized as Axe becomes
    /// {{Ii|axe|text=Axe}}.
    /// </summary>
    string ToRef(ObjectType ot) =>
        $"{{{{Ii|{ot.name}|text={ot.localizedName}}}}}";

    string ToWikiString(ObjectType ot)
    {
        // Reassigns the shared text info's type, so this must precede every textInfo query below.
        textInfo.type = ot;
        string ret = $"{{{{Infobox tool|title = {ot.localizedName}|image = {ot.name}.jpg|type = {ot.Category()}|description = {ot.localizedDesc}}}}}\n";
        ret += $"{ot.localizedDesc}\n";
        ret += $"Used to produce: {textInfo.usedToProduce().Select(ToRef).Cat()}\n";
        ret += $"Produced in this workshop: {textInfo.producedInThisWorkshop().Select(ToRef).Cat()}\n";
        ret += $"Can be produced here: {textInfo.producedHere().Select(ToRef).Cat()}\n";
        ret += $"Constructed from: {textInfo.constructedFrom().Select(ToRef).Cat()}\n";
        ret += $"Used to construct: {textInfo.usedToConstruct().Select(ToRef).Cat()}\n";
        ret += $"Produced from: {textInfo.producedFrom().Select(ToRef).Cat()}\n";
        return ret + "\n\n\n";
    }
}
