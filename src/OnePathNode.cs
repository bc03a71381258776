/*
 * Path node with one input and four outputs that stores no state of its own. NodeGUI shows the
 * input beside the outputs and leaves the 100 by 100 rect from Create unchanged. Calculate writes
 * a scaled first-input value to Path 1 once all inputs are ready. GetAllUsedGameObjects builds a
 * new empty list on each call, so this node reports no scene objects.
 */
using System.Collections.Generic;
using UnityEngine;
using NodeEditorFramework.Utilities;
using NodeEditorFramework;
using NodeEditor = NodeEditorFramework.NodeEditor;
using IxriTix;

[NodeAttribute(false, "Path/One Path Node", false)]
public class OnePathNode : DalsadexNode
{
    public const string ID = "OnePathNode";

    public override string GetID { get { return ID; } }

    public override Node Create(Vector2 pos)
    {
        var node = ScriptableObject.CreateInstance<OnePathNode>();
        node.rect = new Rect(pos.x, pos.y, 100, 100);
        node.name = "One Path";
        node.CreateInput("Input", "DalsadexNode");
        node.CreateOutput("Path 1", "DalsadexNode");
        node.CreateOutput("Path 2", "DalsadexNode");
        node.CreateOutput("Path 3", "DalsadexNode");
        node.CreateOutput("Path 4", "DalsadexNode");
        return node;
    }

    public override void NodeGUI()
    {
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
    }

    public override bool Calculate()
    {
        if (!allInputsReady())
            return false;

        // For example, an input of 3 writes 15 to Path 1, and Paths 2 to 4 get no value here.
        Outputs[0].SetValue(Inputs[0].GetValue<float>() * 5);

        return true;
    }

    public override List<GameObject> GetAllUsedGameObjects()
    {
        var returnList = new List<GameObject>();
        return returnList;
    }
}
