// The host's part: the building blocks of the scenes and prefabs (objects, UI nodes, labels, buttons, serialized
// fields and scripts), used by every part. See Scenes.cs.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using VelveZo.NightScript;
using Object = UnityEngine.Object;

public static class Blocks
{
    /// <summary>A world object under parent (a GameObject or a Component) at that local position.</summary>
    public static GameObject Go(string name, Object parent = null, float x = 0, float y = 0, float z = 0)
    {
        var go = new GameObject(name);
        Parent(go, parent);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>A UI node (with a RectTransform) under parent, with those components.</summary>
    public static GameObject Node(string name, Object parent, params Type[] types)
    {
        var go = new GameObject(name, typeof(RectTransform));
        Parent(go, parent);
        foreach (var t in types) go.AddComponent(t);
        return go;
    }

    static void Parent(GameObject go, Object parent)
    {
        var p = parent is GameObject g ? g.transform : (parent as Component)?.transform;
        if (p != null) go.transform.SetParent(p, false);
    }

    public static T Comp<T>(string name, Object parent) where T : Component => Node(name, parent, typeof(T)).GetComponent<T>();

    /// <summary>A canvas at the root, screen space (with a scaler, if asked) or world space.</summary>
    public static GameObject Root(string name, bool scaler = false, bool world = false)
    {
        var go = Node(name, null);
        var canvas = go.AddComponent<Canvas>();
        if (world) canvas.renderMode = RenderMode.WorldSpace;
        if (scaler) go.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1280, 720);
        return go;
    }

    public static Text Label(Object parent, string name, string text = "")
    {
        var t = Comp<Text>(name, parent);
        t.text = text;
        return t;
    }

    /// <summary>A button labelled with its text (by default its name); a tap calls method on target (with the argument,
    /// if one is given).</summary>
    public static Button Btn(Object parent, string name, Object target, string method, object arg = null, string text = null)
    {
        var b = Comp<Button>(name, parent);
        Label(b, "Text", text ?? name);
        if (arg == null) Host.AddPersistentListener(b.onClick, target, method);
        else Host.AddPersistentListener(b.onClick, target, method, arg);
        return b;
    }

    /// <summary>Sets a serialized field, public or not, also one of a base class, as the scene's data does.</summary>
    public static T Set<T>(T o, string field, object value)
    {
        for (var t = o.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (f != null) { f.SetValue(o, value); return o; }
        }
        throw new MissingFieldException(o.GetType().Name, field);
    }

    /// <summary>A script whose entry runs one command, if given. A fixed id (saves name scripts by id) also fixes its
    /// node ids (saves name a waiting node by id).</summary>
    public static Script NewScript(Object parent, string name, int id = 0, string command = null, params object[] values)
    {
        var s = Comp<Script>(name, parent);
        if (id != 0) { Set(s, "scriptID", id); UnityEngine.Random.InitState(id); }
        s.CreateEntryNode();
        if (command != null) Then(s.entryNode, "Next", command, values);
        return s;
    }

    /// <summary>A command node with its parameters in order (the metadata left out), run from that port of a node.</summary>
    public static GraphNode Then(GraphNode from, string port, string command, params object[] values)
    {
        var s = (Script)from.graphRef.referenceObject;
        var c = new ScriptCommandNodeContent();
        c.InitWithCommand(command, s.serializedObjects);
        var ps = Enumerable.Range(0, c.command.parameterCount).Select(c.command.GetParameter).Where(p => !(p is MetaDataParameter)).ToArray();
        for (int i = 0; i < values.Length; i++) ps[i].value = values[i];
        var n = new GraphNode(s.graph, c);
        s.graph.AddNode(n);
        from.GetPort(port).AddConnection(n.GetPort("Last"));
        return n;
    }
}
