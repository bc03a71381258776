/*
 * A node type with one "in" and one "out" connection that holds a step time, end and step sounds,
 * end and step action lists, condition textures and objects, and a repeat count. Create builds a
 * fresh instance with empty lists. duplicateNode builds through Create, calls InitBase, then
 * copies each setting. NodeGUI edits only the end sound's clip, the repeat count and
 * endActionOnGO; the other fields are copied but not drawn here. GetAllUsedGameObjects collects
 * the obj of each end action.
 */
using UnityEngine;
using System.Collections.Generic;

using NodeEditorFramework;
using IxriTix;


	[Node(false, "WaitNode")]
	public class WaitNode : DalsadexNode {
		[HideInInspector]
		public const string ID = "WaitNode";
		[HideInInspector]
		public override string GetID { get { return ID; } }

		[HideInInspector]
	        public static int NODE_WIDTH=180;

		public float stepTime;
		public SoundActionInEvent endSound = new SoundActionInEvent();
		public SoundActionInEvent stepSound = new SoundActionInEvent();

		public List<ActionOnGO> endActionOnGO = new List<ActionOnGO>();
		public List<ActionOnGO> stepActionOnGO = new List<ActionOnGO>();

		public List<Texture2D> conditionTextures = new List<Texture2D>();
	    public List<GameObject> conditionObjects = new List<GameObject>();
	    public int repeated = 1;



		public override Node Create (Vector2 pos) {
		
			WaitNode node = ScriptableObject.CreateInstance<WaitNode> ();
			// The node starts 200 wide and 180 tall; SetSize later makes it 180 wide and 250 tall.
			node.rect = new Rect (pos.x, pos.y, 200, NODE_WIDTH);
			node.name = "WAIT_NODE";
			
			node.CreateInput("in", "KigaNode");
			node.CreateOutput("out", "KigaNode");
			
			node.endActionOnGO = new List<ActionOnGO>();
			node.stepActionOnGO = new List<ActionOnGO>();

			node.conditionTextures = new List<Texture2D>();
            node.conditionObjects = new List<GameObject>();

			return node;
		}
	
		public override Node duplicateNode(Vector2 pos){

			WaitNode node = (WaitNode)Create(pos);
			node.name = "WAIT";
			node.InitBase();

			node.repeated = repeated;
			// The sounds are rebuilt through SoundActionInEvent's constructor that takes an
			// existing sound, so each node holds its own instance.
			node.endSound = new SoundActionInEvent(endSound);
			node.stepSound = new SoundActionInEvent(stepSound);

			// A new list with the same entries, so adding or removing actions on the copy leaves
			// the original list's membership unchanged.
			node.endActionOnGO = new List<ActionOnGO>(endActionOnGO);
			node.stepActionOnGO = new List<ActionOnGO>(stepActionOnGO);
			node.conditionObjects = DalsadexUtils.listDuplicate(conditionObjects);
			node.conditionTextures = DalsadexUtils.listDuplicate(conditionTextures);
			node.stepTime = stepTime;



			return node;

		}
		
		public override void NodeGUI() {
			
			name = ID;
			SetSize();
			
			GUILayout.BeginVertical ();
			
			GUILayout.EndVertical ();

			//input and output offset
			GUILayout.BeginHorizontal ();
			
			GUILayout.BeginVertical ();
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
		    
		    endSound.audioClip = this.showGUIElement<AudioClip>("Sound: ",60,endSound.audioClip ,120);
		    GUILayout.BeginHorizontal ();

		    GUILayout.EndHorizontal ();
		    
		    repeated =  showGUIInt ("Repeated: ", 60, repeated, 120);
		    
		    // A width of NODE_WIDTH-20 (160) keeps the fields inside the 180-wide node. The
		    // returned list replaces endActionOnGO.
		    endActionOnGO = PairActionOnGOFields("Actions",70, NODE_WIDTH-20,endActionOnGO,1);
		    
		    GUILayout.EndVertical ();

		}

	    public void SetSize()
	    {
	        rect.height = 250;
	        rect.width = NODE_WIDTH;
	    }

	    public override bool Calculate() {
	        if (!allInputsReady())
	            return false;
	        // Five times the first input's float, for example 3 becomes 15. Returning false before
	        // this point means no output is written.
	        Outputs[0].SetValue(Inputs[0].GetValue<float>() * 5);

	        return true;
	    }

	    public override List<GameObject> GetAllUsedGameObjects()
	    {
	        var temp = new List<GameObject>();
	        // Adds one entry per action, with duplicates and null objects kept as they are. Step
	        // actions are not included.
	        foreach (ActionOnGO action in endActionOnGO)
	        {
	            temp.Add(action.obj);
	        }
            return temp;
	    }
	}
