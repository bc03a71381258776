// Stand-in for the Node Editor Framework that the game's nodes derive from, with this game's own
// editor helpers on Node. A canvas holds the nodes, an output is connected to inputs, and values
// flow from outputs to inputs. There is no editor window: the drawing helpers draw nothing and
// return the value they were given.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NodeEditorFramework
{
    public class NodeCanvas : ScriptableObject
    {
        public List<Node> nodes = new List<Node>();
    }

    public class NodeEditor { }

    [AttributeUsage(AttributeTargets.Class)]
    public class NodeAttribute : Attribute
    {
        public bool hide;
        public string contextText;

        public NodeAttribute(bool hideNode, string contextText) { hide = hideNode; this.contextText = contextText; }
        public NodeAttribute(bool hideNode, string contextText, bool limitToCanvas) : this(hideNode, contextText) { }
    }

    public class NodeInput
    {
        public Node body;
        public string name, type;
        public NodeOutput connection;

        public T GetValue<T>() { return (T)connection.value; }
        public void DisplayLayout() { }
    }

    public class NodeOutput
    {
        public Node body;
        public string name, type;
        public List<NodeInput> connections = new List<NodeInput>();
        public object value;

        public void SetValue(object value) { this.value = value; }
        public void DisplayLayout() { }

        /// <summary>Connects this output to the input; both sides see the connection.</summary>
        public void Connect(NodeInput input)
        {
            if (input.connection != null)
                input.connection.connections.Remove(input);
            input.connection = this;
            connections.Add(input);
        }
    }

    public abstract class Node : ScriptableObject
    {
        public Rect rect;
        public List<NodeInput> Inputs = new List<NodeInput>();
        public List<NodeOutput> Outputs = new List<NodeOutput>();

        public abstract string GetID { get; }
        public abstract Node Create(Vector2 pos);
        public abstract void NodeGUI();
        public abstract bool Calculate();

        /// <summary>A node with no settings is copied by creating a new one.</summary>
        public virtual Node duplicateNode(Vector2 pos) { return Create(pos); }

        public NodeInput CreateInput(string inputName, string inputType)
        {
            NodeInput input = new NodeInput { body = this, name = inputName, type = inputType };
            Inputs.Add(input);
            return input;
        }

        public NodeOutput CreateOutput(string outputName, string outputType)
        {
            NodeOutput output = new NodeOutput { body = this, name = outputName, type = outputType };
            Outputs.Add(output);
            return output;
        }

        /// <summary>Registers a new node with the open editor; there is none here.</summary>
        public void InitBase() { }

        /// <summary>Every input is connected to an output that holds a value.</summary>
        protected bool allInputsReady()
        {
            return Inputs.TrueForAll(input => input.connection != null && input.connection.value != null);
        }

        public List<T> ObjectFields<T>(string label, float labelWidth, float fieldWidth, List<T> objects) { return objects; }
        public List<TexturePair> PairIntFields(string label, float labelWidth, float fieldWidth, List<TexturePair> pairs, int perRow) { return pairs; }
        public List<ActionOnGO> PairActionOnGOFields(string label, float labelWidth, float fieldWidth, List<ActionOnGO> actions, int perRow) { return actions; }
        public bool showGUIToggle(string label, float labelWidth, bool value, float fieldWidth) { return value; }
        public T showGUIElement<T>(string label, float labelWidth, T value, float fieldWidth) { return value; }
        public int showGUIInt(string label, float labelWidth, int value, float fieldWidth) { return value; }
    }
}

namespace NodeEditorFramework.Utilities { }
