/*
 * Holds a list of scene GameObjects and a list of count-and-texture pairs, both edited in the
 * node's GUI. Create makes a node at a fixed width with no inputs or outputs, and duplicateNode
 * fills a fresh node from Create with copies of the lists. Each NodeGUI pass draws any outputs,
 * then the object fields, then resizes the rect from the list counts, then draws the pair fields
 * four to a row. Calculate does no work and always reports success.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using NodeEditorFramework;

[Serializable]
public class TexturePair
{
    public int count;
    public Texture2D texture;

    public TexturePair(int count, Texture2D texture)
    {
        this.count = count;
        this.texture = texture;
    }

    /// <summary>
    /// Copies the count and the texture reference, so both pairs point at the same Texture2D asset.
    /// </summary>
    public TexturePair(TexturePair tp)
    {
        this.count = tp.count;
        this.texture = tp.texture;
    }

    /// <summary>
    /// A new pair starts with count 1 and no texture.
    /// </summary>
    public TexturePair()
    {
        this.count = 1;
        this.texture = null;


    }
}

/// <summary>
/// Derives from Node rather than DalsadexNode, so it does not report used scene objects.
/// </summary>
[NodeAttribute(false, "Change GO View", false)]
public class GameObjectViewNode : Node
{

    public const string ID = "Change GO View";
    public List<GameObject> gameObjects = new List<GameObject>();
    public List<TexturePair> texx = new List<TexturePair>();
    public  int repeated =  1;

    public static float NODE_WIDTH = 355;
    public override string GetID { get { return ID; } }

    public override Node Create(Vector2 pos)
    {
        var node = ScriptableObject.CreateInstance<GameObjectViewNode>();


        node.rect = new Rect(pos.x, pos.y, NODE_WIDTH, 190);
        node.name = ID;

        return node;
    }

    public override Node duplicateNode(Vector2 pos)
    {
        var node = (GameObjectViewNode)Create(pos);
        node.InitBase();
        node.gameObjects = DalsadexUtils.listDuplicate(this.gameObjects);
        node.repeated = this.repeated;
        node.texx = DalsadexUtils.listDuplicate(this.texx);
        return node;
    }



    public override void NodeGUI()
    {
        GUILayout.BeginHorizontal();
        GUILayout.BeginVertical();
        GUILayout.EndVertical();
        GUILayout.BeginVertical();
        for (int i = 0; i < Outputs.Count; i++)
        {
            Outputs[i].DisplayLayout();
        }

        GUILayout.EndVertical();
        GUILayout.EndHorizontal();

        GUILayout.BeginVertical();
        gameObjects = this.ObjectFields("go: ", 60, NODE_WIDTH - 70, gameObjects);
        GUILayout.EndVertical();

        // Runs before PairIntFields, so the height uses texx as it stood before this pass's pair
        // fields were drawn.
        SetSize();

        texx = PairIntFields("textures", 70, NODE_WIDTH - 20, texx, 4);
    }

    void SetSize() {
        // Each started row of four pairs adds 84, and each object adds 16. For example, with no
        // sockets, 5 pairs and 2 objects: 30 + 0 + 22 + 14 + 84*2 + 32 + 20 = 286.
        rect.height = 30 + 20 * Mathf.Max(Inputs.Count, Outputs.Count) + 22 + 14 + 84 * Mathf.Ceil(texx.Count / 4f) + gameObjects.Count * 16 + 20;
        rect.width = NODE_WIDTH;
    }

    public override bool Calculate()
    {
        return true;
    }
}
