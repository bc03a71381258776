/*
 * Defines the editor node that holds one player task: which drag kind, which source, target,
 * compare and fake objects, how many times, and which actions, sounds and line settings apply.
 * Create builds a node with one "in" and one "out" port, both of type KigaNode. duplicateNode
 * starts from Create and then carries every setting over to the new node. NodeGUI resizes the node
 * and lays out its ports and a few fields, and GetAllUsedGameObjects gathers the objects the node
 * works on.
 */
using UnityEngine;
using System.Collections.Generic;

using NodeEditorFramework;
using IxriTix;


	/// <summary>
	/// The node a token waits at for the player: actionType says what is done with srcGameObject
	/// (and dstGameObject). The step actions run on each of the first repeated-1 times, the end
	/// actions on the last, and the token moves on.
	/// </summary>
	[Node(false, "EventNode")]
	public class EventNode : DalsadexNode {
		[HideInInspector]
		public const string ID = "EventNode";
		[HideInInspector]
		public override string GetID { get { return ID; } }

		/// <summary>
		/// One width for all event nodes, read by Create, SetSize and the field widths in NodeGUI.
		/// </summary>
		[HideInInspector]
		public static int NODE_WIDTH=200;

		public DalsadexDragType actionType;
		public List<GameObject> srcGameObject = new List<GameObject>();
		public List<GameObject> dstGameObject = new List<GameObject>();
		public List<GameObject> compareGameObjects = new List<GameObject>();
		public GameObject patterGameObject;
		public List<GameObject> fakeObjects = new List<GameObject>();
		public List<GameObject> notfakeObjects = new List<GameObject>();
		public List<Texture2D> textures = new List<Texture2D>();
		public Texture2D activeTexture;
		public Texture2D deactiveTexture;
		public List<Texture2D> activeTextures = new List<Texture2D>();
		public List<Texture2D> deactiveTextures = new List<Texture2D>();
		public bool isCircle;
		public bool resetSteps;
		public bool untouchObjAfterFinished;
		/// <summary>
		/// Example: repeated 3 gives two step runs and then the end run; with the default 1, the
		/// first completion runs the end actions directly.
		/// </summary>
		public int repeated = 1;
		public float durationTime;
		public List<ActionOnGO> endActionOnGO = new List<ActionOnGO>();
		public List<ActionOnGO> stepActionOnGO = new List<ActionOnGO>();
		public SoundActionInEvent endSound = new SoundActionInEvent();
		public SoundActionInEvent stepSound = new SoundActionInEvent();
		public SoundActionInEvent fakeSound = new SoundActionInEvent();
		public GameObject lineGameObject;
		public Color lineColor = Color.white;
		public float lineWidth = 0.1f;

		public override Node Create (Vector2 pos) {

			EventNode node = ScriptableObject.CreateInstance<EventNode> ();
			// Height 250 is the base, which SetSize later grows by 16 for each source and target.
			node.rect = new Rect (pos.x, pos.y, NODE_WIDTH, 250);
			node.name = "EVENT_NODE";

			// Both ports use the one type name KigaNode, so any event's output can link to any
			// other event's input.
			node.CreateInput("in", "KigaNode");
			node.CreateOutput("out", "KigaNode");

			return node;
		}

		public override Node duplicateNode(Vector2 pos){

			// Building through Create gives the copy fresh ports and a rect at pos rather than
			// this node's links; the name EVENT lasts only until NodeGUI next writes ID into name.
			EventNode node = (EventNode)Create(pos);
			node.name = "EVENT";
			node.InitBase();

			node.actionType = actionType;
			// Lists go through DalsadexUtils.listDuplicate, while patterGameObject, the two single
			// textures and lineGameObject are assigned directly, so copy and original refer to the
			// same objects.
			node.srcGameObject = DalsadexUtils.listDuplicate(srcGameObject);
			node.dstGameObject = DalsadexUtils.listDuplicate(dstGameObject);
			node.compareGameObjects = DalsadexUtils.listDuplicate(compareGameObjects);
			node.patterGameObject = patterGameObject;
			node.fakeObjects = DalsadexUtils.listDuplicate(fakeObjects);
			node.notfakeObjects = DalsadexUtils.listDuplicate(notfakeObjects);
			node.textures = DalsadexUtils.listDuplicate(textures);
			node.activeTexture = activeTexture;
			node.deactiveTexture = deactiveTexture;
			node.activeTextures = DalsadexUtils.listDuplicate(activeTextures);
			node.deactiveTextures = DalsadexUtils.listDuplicate(deactiveTextures);
			node.isCircle = isCircle;
			node.resetSteps = resetSteps;
			node.untouchObjAfterFinished = untouchObjAfterFinished;
			node.repeated = repeated;
			node.durationTime = durationTime;
			node.endActionOnGO = DalsadexUtils.listDuplicate(endActionOnGO);
			node.stepActionOnGO = DalsadexUtils.listDuplicate(stepActionOnGO);
			// Each sound gets a new SoundActionInEvent built from the original's, so setting a
			// field on the copy's sound object leaves the original's sound object as it was.
			node.endSound = new SoundActionInEvent(endSound);
			node.stepSound = new SoundActionInEvent(stepSound);
			node.fakeSound = new SoundActionInEvent(fakeSound);
			node.lineGameObject = lineGameObject;
			node.lineColor = lineColor;
			node.lineWidth = lineWidth;

			return node;
		}

		public override void NodeGUI() {

			// The name is reset to ID on every draw, replacing EVENT_NODE or EVENT set by Create
			// and duplicateNode.
			name = ID;
			// The size is set before the layout, so the height counts the sources and targets as
			// they stand now.
			SetSize();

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

			GUILayout.EndHorizontal ();

			GUILayout.BeginVertical ();
			// Label 60 wide and field NODE_WIDTH - 70 = 130; the returned list replaces the field,
			// so rows added or removed in the editor count at the next SetSize.
			srcGameObject = ObjectFields<GameObject> ("src:", 60, NODE_WIDTH-70, srcGameObject);
			dstGameObject = ObjectFields<GameObject> ("dst:", 60, NODE_WIDTH-70, dstGameObject);
			repeated = showGUIInt ("Repeated: ", 60, repeated, 120);
			// Only sources, targets, repeated and end actions appear in the node body; every other
			// setting keeps its value while the node is drawn.
			endActionOnGO = PairActionOnGOFields("Actions",70, NODE_WIDTH-20,endActionOnGO,1);
			GUILayout.EndVertical ();
		}

		/// <summary>
		/// Example: one source and no target give 250 + 16 × 1 = 266 high by 200 wide.
		/// </summary>
		public void SetSize()
		{
			// 16 px for each source and target row above the fields.
			rect.height = 250 + 16 * (srcGameObject.Count + dstGameObject.Count);
			rect.width = NODE_WIDTH;
		}

		/// <summary>
		/// Returns false and leaves the output untouched while any input is not ready; otherwise
		/// the input value times 5 goes out, so 2 gives 10.
		/// </summary>
		public override bool Calculate() {
			if (!allInputsReady())
				return false;
			Outputs[0].SetValue(Inputs[0].GetValue<float>() * 5);

			return true;
		}

		/// <summary>
		/// Duplicates are kept and an action without an object adds null; compare, pattern, fake
		/// and line objects are not gathered.
		/// </summary>
		public override List<GameObject> GetAllUsedGameObjects()
		{
			// Sources, targets and the objects of the actions get state components and colliders.
			var temp = new List<GameObject>();
			temp.AddRange(srcGameObject);
			temp.AddRange(dstGameObject);
			foreach (ActionOnGO action in endActionOnGO)
			{
				temp.Add(action.obj);
			}
			foreach (ActionOnGO action in stepActionOnGO)
			{
				temp.Add(action.obj);
			}
			return temp;
		}
	}
