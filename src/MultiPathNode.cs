/*
 * TripleGameObject pairs one GameObject with a list of GameObjects, and MultiPathNode keeps a list
 * of these plus the multitasking, onTheTrot and doNotShuffle flags. Create gives the node one
 * input and five path outputs. updateParameters clears onTheTrot whenever multitasking is set, and
 * it runs in Create, in duplicateNode and at the start of every NodeGUI pass. The Inspect
 * attributes name IsVisibleOnTheTrot, which returns false while multitasking is on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using NodeEditorFramework.Utilities;
using NodeEditorFramework;
using NodeEditor = NodeEditorFramework.NodeEditor;
using AdvancedInspector;
using IxriTix;

[Serializable]
public class TripleGameObject
{
    public GameObject paramName;
    public List<GameObject> objs = new List<GameObject>();

    /// <summary>
    /// paramName is shared by reference, while objs goes through listDuplicate rather than being
    /// assigned directly.
    /// </summary>
    public TripleGameObject(TripleGameObject tgo)
    {
        this.paramName = tgo.paramName;
        this.objs = DalsadexUtils.listDuplicate(tgo.objs);
    }

    /// <summary>
    /// A new entry starts with no paramName and an empty objs list.
    /// </summary>
    public TripleGameObject()
    {
        this.paramName = null;
        this.objs = new List<GameObject>();
    }
}
[NodeAttribute(false, "Path/Multi Path Node", false)]
public class MultiPathNode : DalsadexNode
{
    public const string ID = "MultiPathNode";
    public List<TripleGameObject> parameters = new List<TripleGameObject>();
    public bool multitasking;
    public int numberOfPaths;
    [Inspect("IsVisibleOnTheTrot")]

    public bool onTheTrot;
    [Inspect("IsVisibleOnTheTrot")]
    public bool doNotShuffle;

    public override string GetID { get { return ID; } }
    private float NODE_WIDTH = 170f;
    public override Node Create(Vector2 pos)
    {
        var node = ScriptableObject.CreateInstance<MultiPathNode>();
        node.rect = new Rect(pos.x, pos.y, NODE_WIDTH, 100);
        node.name = "Multi Path";

        node.CreateInput("Input", "DalsadexNode");
        node.CreateOutput("Path 1", "DalsadexNode");
        node.CreateOutput("Path 2", "DalsadexNode");
        node.CreateOutput("Path 3", "DalsadexNode");
        node.CreateOutput("Path 4", "DalsadexNode");
        node.CreateOutput("Path 5", "DalsadexNode");
        
        updateParameters();
        return node;
    }

    public override Node duplicateNode(Vector2 pos)
    {
        var node = (MultiPathNode)Create(pos);
        node.name = "WAIT";
        node.InitBase();
        node.multitasking = multitasking;
        node.parameters = DalsadexUtils.listDuplicate(this.parameters);
        node.onTheTrot = onTheTrot;
        node.numberOfPaths = numberOfPaths;
        node.doNotShuffle = doNotShuffle;
        node.updateParameters();
        return node;
    }

    /// <summary>
    /// Keeps the two modes exclusive: with multitasking on, onTheTrot is forced to false, and
    /// turning multitasking off leaves onTheTrot false until it is set again.
    /// </summary>
    void updateParameters() {
        if (multitasking)
        {
            onTheTrot = false;
        }  
    }

    public override void NodeGUI()
    {
        // Runs before the toggle below, so a change made by the toggle takes effect on onTheTrot
        // at the next pass.
        updateParameters();
        GUILayout.BeginHorizontal();
        GUILayout.BeginVertical();

        Inputs[0].DisplayLayout();

        GUILayout.EndVertical();

        GUILayout.BeginVertical();
        for (int i = 0; i < Outputs.Count; i++)
        {
            Outputs[i].DisplayLayout();
        }
        GUILayout.EndVertical();
        GUILayout.EndHorizontal();


        multitasking = showGUIToggle("Multitasking", 70f, multitasking, 100f);

        SetSize();
    }

    void SetSize()
    {
        // Each parameter entry adds 18. For example, 1 input, 5 outputs and 3 parameters give 30 +
        // 100 + 22 + 54 = 206.
        rect.height = 30 + 20 * Mathf.Max(Inputs.Count, Outputs.Count) + 22 + 18 * parameters.Count;
        rect.width = NODE_WIDTH;
    }

    public override bool Calculate()
    {
        if (!allInputsReady())
            return false;

        // Only Path 1 gets a value, the first input's float times five, and Paths 2 to 5 are not
        // set here.
        Outputs[0].SetValue(Inputs[0].GetValue<float>() * 5);

        return true;
    }

    public override List<GameObject> GetAllUsedGameObjects()
    {
        var returnList = new List<GameObject>();

        // Flattens every entry's objs into one list, and the paramName objects are not included.
        foreach (var parameter in parameters)
        {
            returnList.AddRange(parameter.objs);
        }

        return returnList;
    }


    bool IsVisibleOnTheTrot()
    {
        return !multitasking;
    }
}
