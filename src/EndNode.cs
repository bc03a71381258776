using UnityEngine;
using NodeEditorFramework;


	/// <summary>
	/// The end of a path: secondsBeforeExit after a token arrives, audioClip plays, and after it the
	/// game loads changeSceneTo when that is the loaded scene, or goes back to the scene it came from.
	/// </summary>
	[Node(false, "EndNode")]
	public class EndNode : Node {
		public const string ID = "EndNode";
		public override string GetID { get { return ID; } }

		[System.NonSerialized]
		public float endTime;
		public float secondsBeforeExit;
		public AudioClip audioClip;
		public string changeSceneTo = string.Empty;

		public override Node Create (Vector2 pos) {

			EndNode node = ScriptableObject.CreateInstance<EndNode> ();
			node.rect = new Rect (pos.x, pos.y, 150, 80);
			node.name = "END";

			node.CreateInput("in", "KigaNode");

			return node;
		}

		public override Node duplicateNode(Vector2 pos){

			EndNode node = (EndNode)Create(pos);
			node.InitBase();
			node.secondsBeforeExit = secondsBeforeExit;
			node.audioClip = audioClip;
			node.changeSceneTo = changeSceneTo;
			return node;
		}

		public override void NodeGUI() {

			GUILayout.BeginVertical ();
			for (int i = 0; i < Inputs.Count; i++) {
				Inputs[i].DisplayLayout ();
			}
			audioClip = showGUIElement<AudioClip>("Sound: ", 60, audioClip, 80);
			GUILayout.EndVertical ();
		}

		public override bool Calculate() {
			return allInputsReady();
		}
	}
