/*
 * Node with five inputs feeding a single Path output. duplicateNode builds a fresh node through
 * Create and copies activePathsOnFinish and the afterAction list onto it. NodeGUI shows the inputs
 * beside the output. Calculate passes a scaled value from the first input once all inputs are
 * ready. GetAllUsedGameObjects reports the object of each afterAction entry.
 */
using System.Collections.Generic;
using UnityEngine;
using NodeEditorFramework.Utilities;
using NodeEditorFramework;
using NodeEditor = NodeEditorFramework.NodeEditor;
using IxriTix;
[NodeAttribute(false, "Path/Join Path Node", false)]
public class JoinPathNode : DalsadexNode
{

    public const string ID = "JoinPathNode";

    public int activePathsOnFinish;

    public List<ActionOnGO> afterAction = new List<ActionOnGO>();

    public override string GetID { get { return ID; } }

    public override Node Create(Vector2 pos)
    {
        var node = ScriptableObject.CreateInstance<JoinPathNode>();
        node.rect = new Rect(pos.x, pos.y, 100, 140);
        node.name = "Join paths";
        node.CreateInput("Input 1", "DalsadexNode");
        node.CreateInput("Input 2", "DalsadexNode");
        node.CreateInput("Input 3", "DalsadexNode");
        node.CreateInput("Input 4", "DalsadexNode");
        node.CreateInput("Input 5", "DalsadexNode");
        node.CreateOutput("Path", "DalsadexNode");

        // A new node starts with zero here, and only duplicateNode carries another value over.
        node.activePathsOnFinish = 0;

        return node;
    }

    public override Node duplicateNode(Vector2 pos)
    {
        var node = (JoinPathNode)Create(pos);
        node.name = "Join paths";
        node.InitBase();
        node.activePathsOnFinish = this.activePathsOnFinish;
        node.afterAction = DalsadexUtils.listDuplicate(this.afterAction);
        return node;
    }



    public override void NodeGUI()
    {
        // The height is reset to 140 on every draw, so any other size is overwritten on the next
        // GUI pass.
        rect.height = 140f;

        GUILayout.BeginHorizontal();
        GUILayout.BeginVertical();
        for (int i = 0; i < Inputs.Count; i++)
        {
            Inputs[i].DisplayLayout();
        }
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

        // Only Input 1 is read. A value of 2 becomes 10 on Path, and Inputs 2 to 5 are not read
        // here.
        Outputs[0].SetValue(Inputs[0].GetValue<float>() * 5);

        return true;
    }

    public override List<GameObject> GetAllUsedGameObjects()
    {
        var returnList = new List<GameObject>();
        // Adds one entry per action, so the result has afterAction.Count items, with repeats and
        // null objs kept as they are.
        foreach (var action in afterAction)
        {
            returnList.Add(action.obj);
        }
        return returnList;
    }
}
