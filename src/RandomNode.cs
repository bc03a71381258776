/*
 * A node type for the NodeEditorFramework graph that stores source GameObjects, position
 * GameObjects, textures and two flags, with one "in" and one "out" connection of type "KigaNode".
 * Create builds a fresh instance. duplicateNode builds through Create, then InitBase, then copies
 * this node's settings onto the new one. NodeGUI draws the source and position lists, the
 * connection knobs, the texture toggle and the texture list. Calculate returns false until all
 * inputs are ready, then passes a scaled value on. GetAllUsedGameObjects reports only the source
 * objects.
 */
using UnityEngine;
using System.Collections.Generic;

using NodeEditorFramework;
using IxriTix;


	[Node(false, "RandomNode")]
	public class RandomNode : DalsadexNode {
		[HideInInspector]
		public const string ID = "RandomNode";
		[HideInInspector]
		public override string GetID { get { return ID; } }

		[HideInInspector]
		public static int NODE_WIDTH=250;

		public bool oneTexturePerGO = false;
		public bool deactiviteHidden = false;
		public List<GameObject> randomObjects = new List<GameObject>();
		public List<GameObject> randomPositions = new List<GameObject>();

		public List<Texture2D> randomTextures = new List<Texture2D>();
		


		/// <summary>
		/// Works as a factory and leaves this instance untouched. The rect starts 200 wide and
		/// NODE_WIDTH (250) tall; the next NodeGUI pass calls SetSize, which makes it 250 wide and
		/// 200 tall.
		/// </summary>
		public override Node Create (Vector2 pos) {

			RandomNode node = ScriptableObject.CreateInstance<RandomNode> ();
			node.rect = new Rect (pos.x, pos.y, 200, NODE_WIDTH);
			node.name = "WAIT_NODE";
			
			node.CreateInput("in", "KigaNode");
			node.CreateOutput("out", "KigaNode");

			node.oneTexturePerGO = false;
			node.randomObjects = new List<GameObject>();
			node.randomPositions = new List<GameObject>();
			node.randomTextures = new List<Texture2D>();
			node.deactiviteHidden = false;

			return node;
		}
	
		/// <summary>
		/// Going through Create first gives the copy its own "in" and "out" connections before the
		/// settings are overwritten.
		/// </summary>
		public override Node duplicateNode(Vector2 pos){

			RandomNode node = (RandomNode)Create(pos);
			node.name = "WAIT";
			node.InitBase();

			node.oneTexturePerGO = oneTexturePerGO;
			node.randomObjects = DalsadexUtils.listDuplicate(randomObjects);
			node.randomPositions = DalsadexUtils.listDuplicate(randomPositions);
			node.randomTextures = DalsadexUtils.listDuplicate(randomTextures);
			node.deactiviteHidden = deactiviteHidden;

			return node;

		}
		
		public override void NodeGUI() {
			
			// Runs on every GUI pass, so it replaces whatever name Create or duplicateNode gave
			// the node.
			name = ID;
			SetSize();
			
			GUILayout.BeginVertical ();
			
			// Each list that ObjectFields returns is stored back, so edits made in the fields
			// become the node's field values.
			randomObjects = ObjectFields<GameObject> ("src:", 20, 160, randomObjects);
			randomPositions = ObjectFields<GameObject> ("positions:", 60, 100, randomPositions);
			
			
			GUILayout.EndVertical ();

			//input and output offset
			GUILayout.BeginHorizontal ();
			
			GUILayout.BeginVertical ();
			// Inputs and outputs sit in two side-by-side columns inside the horizontal group.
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


		    GUILayout.BeginVertical ();		    

		    oneTexturePerGO = showGUIToggle ("Only one texture per GO: ", 160,oneTexturePerGO, 120);
		    randomTextures = ObjectFields<Texture2D> ("texx: ", 60, 120, randomTextures);

		    GUILayout.BeginHorizontal ();
		    GUILayout.EndHorizontal ();
		    
		    GUILayout.EndVertical ();



		}

	    public void SetSize()
	    {
	        rect.height = 200;
	        rect.width = NODE_WIDTH;
	    }

	    /// <summary>
	    /// Reads the first input as a float and writes five times it to the first output; for
	    /// example, 2 becomes 10. This relies on the input and output that Create adds.
	    /// </summary>
	    public override bool Calculate() {
	        if (!allInputsReady())
	            return false;
	        Outputs[0].SetValue(Inputs[0].GetValue<float>() * 5);

	        return true;
	    }

	    /// <summary>
	    /// Returns a new list, so callers can change it without altering randomObjects. Positions
	    /// and textures are not included.
	    /// </summary>
	    public override List<GameObject> GetAllUsedGameObjects()
	    {
	        var temp = new List<GameObject>();
            temp.AddRange(randomObjects);
            return temp;
	    }



	}
