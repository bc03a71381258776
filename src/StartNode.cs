/*
 * A node type with a single "out" connection and no inputs that holds an action type and a list of
 * GameObjects. In the AdvancedInspector inspector, the type is limited to SHOW or HIDE.
 * duplicateNode returns null, so this node yields no copy. Calculate succeeds once inputs are
 * ready and writes no output.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NodeEditorFramework;
using IxriTix;
using AdvancedInspector;


	[Node(false, "StartNode")]
	public class StartNode : DalsadexNode {
		public const string ID = "StartNode";
		public override string GetID { get { return ID; } }



		[Inspect]
		[Restrict("ValidEnumValues")]
		public ActionOnGOType type;

		[Collection]
		public List<GameObject> objects = new List<GameObject>();

		public StartNode()
		{
		}


		/// <summary>
		/// The Restrict attribute refers to this method by name as a string, so renaming the method
		/// means updating that string too.
		/// </summary>
		private System.Collections.IList ValidEnumValues()
		{
			return new[] { ActionOnGOType.SHOW, ActionOnGOType.HIDE };
		}








		public override Node Create (Vector2 pos) {

			StartNode node = ScriptableObject.CreateInstance<StartNode> ();
			node.rect = new Rect (pos.x, pos.y, 100, 60);
			node.name = "START";

			node.CreateOutput("out", "KigaNode");

			return node;
		}
	
		public override Node duplicateNode(Vector2 pos){

			return null;

		}
		
		public override void NodeGUI() {

		    //input and output offset
		    GUILayout.BeginHorizontal ();
		    
		    GUILayout.BeginVertical ();
		    // Nodes built by Create have no inputs, so only the output column draws a knob.
		    for (int i = 0; i < Inputs.Count; i++) {
		        Inputs[i].DisplayLayout ();
		    }
		    
		    GUILayout.EndVertical ();
		    
		    GUILayout.BeginVertical ();
		    
		    for (int i = 0; i < Outputs.Count; i++) {
		        Outputs[i].DisplayLayout ();
		    }
		    
		    GUILayout.EndVertical ();
		    
		    //input and output offset
		    GUILayout.EndHorizontal ();
			
		}

	    public override bool Calculate() {
	        if (!allInputsReady())
	            return false;
	        return true;
	    }

	    public override List<GameObject> GetAllUsedGameObjects()
	    {
	       // A fresh list, so callers can change it without touching objects.
	       var temp = new List<GameObject>();
            temp.AddRange(objects);
            return temp;

	    }
	}
