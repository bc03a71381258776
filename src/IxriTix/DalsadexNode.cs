/*
 * Abstract base node whose subclasses must list the scene GameObjects they reference.
 */
using System.Collections.Generic;
using UnityEngine;
using NodeEditorFramework;
using NodeEditorFramework.Utilities;
using NodeEditor = NodeEditorFramework.NodeEditor;
using IxriTix;

namespace IxriTix
{
    public abstract class DalsadexNode : Node
    {
        public abstract List<GameObject> GetAllUsedGameObjects();
    }
}
