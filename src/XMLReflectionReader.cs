using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using System.Xml;
using System.Reflection;
using Zenject;

/// <summary>
/// Read various XML info files into a list of component info types 
/// (most abstract are: <T>List<ModelInfo>
/// </summary>
[Bind(Bind.From.New, Bind.As.Transient, true)]
public class XMLReflectionReader
{

    [Inject]
    private DiContainer diContainer;

    /// <summary>
    /// Read in an XML - probably not necessary to call directly
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    public XmlDocument ReadXML(string file)
    {
        // Returns null when the file cannot be read or parsed, after logging the error; callers
        // must handle a null document.
        XmlDocument xml;

        try
        {
            xml = new XmlDocument();
            // No resolver is set, so external entities and DTDs referenced by the file are not
            // fetched while loading.
            xml.XmlResolver = null;

            //Parse Actual File and preprocess it
            xml.LoadXml(ReadFile(file));

            return xml;
        }
        catch (Exception e)
        {
            Debug.LogError("Major syntax error in file " + file + "\n" + e.Message);
        }

        return null;
    }

    /// <summary>
    /// Read a text file and return its contents
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    public string ReadFile(string file)
    {
        // The reader is closed only on success; an exception from ReadToEnd leaves the stream open
        // until it is collected.
        StreamReader inp_stm = File.OpenText(file);

        string str_inp = inp_stm.ReadToEnd();

        inp_stm.Close();
        return str_inp;
    }

    /// <summary>
    /// Read XML file into a list of components, e.g. list of gamestats or list of modelinfos
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="file"></param>
    /// <returns></returns>
    public List<T> XMLToComponentList<T>(string file) where T : ComponentInfo
    {
        List<T> l = new List<T>();
        // A null document from ReadXML makes the DocumentElement access below throw, so a broken
        // file aborts the whole list rather than yielding an empty one.
        XmlDocument xml = ReadXML(file);

        //Loop over Components
        foreach (XmlNode component1 in xml.DocumentElement.ChildNodes)
        {
            // Comment nodes are skipped here; any other non-element node falls through to the type
            // lookup and is logged as a missing class.
            if (component1.Name == "#comment") continue;

            //Find the concrete type for this component
            Type ct = Type.GetType(component1.Name, false);
            // The element name must be a type name resolvable by Type.GetType; unknown names are
            // logged and skipped, so the list can be shorter than the file.
            if (ct == null) { Debug.LogError("Class not found: " + component1.Name + " (" + file + ")"); continue; }

            //Instantiate correct type
            T info = diContainer.Instantiate(ct) as T;
            // Types that resolve but do not derive from T are skipped after logging.
            if (info == null) { Debug.LogError("infocomp " + component1.Name); continue; }

            //Add to list
            l.Add(info);

            //Loop over conmponent fields
            foreach (XmlNode node2 in component1.ChildNodes)
            {
                //Skip non-fields, e.g. comments
                if (node2.Name.StartsWith("#")) continue;

                // Each field is parsed in its own try block, so one bad value loses only that
                // field and the rest of the component still loads.
                try
                {
                    //Find the correct type
                    FieldInfo field = ct.GetFields().SingleOrDefault(f => f.Name.ToLower() == node2.Name.ToLower());
                    // A missing field only logs; the parsers below then throw on the null field,
                    // and the catch logs a second error for the same node.
                    if (field == null) Debug.LogError("Field not found: " + component1.Name + ":" + node2.Name + " (" + file + ")");

                    // All three parsers run for every field; each acts only on the types it knows,
                    // so a field type none of them handle stays at its default.
                    ProcessBasicTypes(field, info, node2.InnerText);
                    ProcessGeometryTypes(field, info, node2.InnerText);
                    ProcessGameTypes(field, info, node2.InnerText);

                    //Check whether we had parsed in the field;
                    if (field.GetValue(info) == null)
                        Debug.LogError("Cannot parse type " + field.FieldType + ":" +
                                       component1.Name + ":" + node2.Name + " (" + file + ")");
                }
                catch (Exception e)
                {
                    Debug.LogError("Error parsing: " + component1.Name + ":" +
                                   node2.Name + ":" + node2.InnerText + " for " + file
                                   + "\n" + e.Message);
                }
            }
        }

        return l;
    }

    /// <summary>
    /// Does the actual parsing
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="field"></param>
    /// <param name="infocomp"></param>
    /// <param name="innerText"></param>
    private void ProcessGameTypes<T>(FieldInfo field, T infocomp, string innerText) where T : ComponentInfo
    {
        if (field.FieldType == typeof(Faction))
        {
            field.SetValue(infocomp, innerText.ToFaction());
        }

        if (field.FieldType == typeof(GameObject[]))
        {
            List<GameObject> prefabs = new List<GameObject>();
            foreach (string s in innerText.CommaSplit())
            {
                // Each name is loaded from a folder of the same name, so "smoke" is read from
                // effects/smoke/smoke.
                GameObject g = Resources.Load("effects/" + s + "/" + s) as GameObject;
                if (g == null)
                {
                    Debug.LogError(String.Format("Prefab {0} could not be loaded.", s));
                }
                // Names that fail to load are dropped, so the array can be shorter than the list
                // in the file.
                if (g != null) prefabs.Add(g);
            }

            field.SetValue(infocomp, prefabs.ToArray());
        }
    }

    private void ProcessGeometryTypes<T>(FieldInfo field, T infocomp, string innerText) where T : ComponentInfo
    {
        if (field.FieldType == typeof(Vector2)) field.SetValue(infocomp, innerText.ToVector2());
        if (field.FieldType == typeof(Vector3)) field.SetValue(infocomp, innerText.ToVector3());
        if (field.FieldType == typeof(Vector3[])) field.SetValue(infocomp, innerText.ToVector3Array());
        if (field.FieldType == typeof(PositionAndRotation)) field.SetValue(infocomp, innerText.ToPositionAndRotation());
        if (field.FieldType == typeof(PositionAndRotation[]))
            field.SetValue(infocomp, innerText.ToPositionAndRotationArray());
    }

    private void ProcessBasicTypes<T>(FieldInfo field, T infocomp, string innerText) where T : ComponentInfo
    {
        if (field.FieldType == typeof(int)) field.SetValue(infocomp, innerText.ToInt());
        // Any integer above zero counts as true; 0 and negative values are false.
        if (field.FieldType == typeof(bool)) field.SetValue(infocomp, innerText.ToInt() > 0);
        if (field.FieldType == typeof(string)) field.SetValue(infocomp, innerText);
        // String arrays go through the recipe parser rather than a plain comma split.
        if (field.FieldType == typeof(string[])) field.SetValue(infocomp, Util.ParseRecipieString(innerText).ToArray());
        if (field.FieldType == typeof(float)) field.SetValue(infocomp, innerText.ToFloat());
        if (field.FieldType == typeof(float[]))
            field.SetValue(infocomp, innerText.CommaSplit().Select(ExtensionMethods.ToFloat).ToArray());
        if (field.FieldType == typeof(NumRange)) field.SetValue(infocomp, innerText.ToNumRange());
        if (field.FieldType == typeof(Color))
        {
            Color col = Color.black;
            // Accepts HTML colour strings such as "#FF0000" or "red"; when parsing fails the field
            // keeps its earlier value.
            var b = ColorUtility.TryParseHtmlString(innerText, out col);
            if (b) field.SetValue(infocomp, col);
            else Debug.LogWarning("Color string " + innerText + " could not be parsed");
        }
    }
}
